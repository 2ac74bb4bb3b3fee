/*
 * An abstract ListView base that takes over painting in Details mode by handling window messages
 * and calling virtual hooks for subclasses. Reflected NM_CUSTOMDRAW runs through CustomDraw.
 * Pre-paint requests item notifications, each item stage calls DrawItem, and each sub-item stage
 * calls DrawSubItem and tells the control to skip its own drawing of that cell. WM_ERASEBKGND
 * fills only the area outside the rows, and a header divider double-click calls DividerDblClick.
 * The colour, grid line and row height properties are stored here for subclasses to draw with.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Sydelia.SimTradeV4.Client.ListViewEx
{
    public abstract class OwnerDrawListView : ListView
    {
        #region 用于重绘Header Win32 消息定义
              
         
		
		private const int LVGA_HEADER_LEFT = 0x00000001;
		private const int LVGA_HEADER_CENTER = 0x00000002;
		private const int LVGA_HEADER_RIGHT = 0x00000004;
       
       

       
        private const int DefaultCellSize = 13;
        // 消息定义
        private const int LVM_GETSUBITEMRECT = (0x1000 + 56);
        private const int LVM_GETITEMRECT = (0x1000 + 14);
        private const int LVM_GETITEMSTATE = (0x1000 + 44);
       

        /// <summary>
        /// This flag is placed in RECT.left before LVM_GETSUBITEMRECT to request the full bounds of
        /// the sub-item.
        /// </summary>
        public const int LVIR_BOUNDS = 0;
        // ListView属性定义
        private int cellSize;
        private ImageList imageList;
        private ImageList detailsImageList;     
        private Point topItemPos;
        private LVDrawMode listviewDrawMode;
        private LVGridLinesMode gridLinesMode ;
        private int gridLineWidth = 0;
        private Color gridLineColor;
        private Color selectedItemBackColor;
        private Color normalTextColor;
        private Color selectedTextColor;

        
        /// <summary>
        /// Holds the client rectangle seen when the WM_ERASEBKGND handler last built bkBrush. A
        /// different rectangle triggers a rebuild.
        /// </summary>
        private Rectangle oldBounds;
        private Brush bkBrush;
        #endregion

        
       

        #region Win32 API 函数定义
        /// <summary>
        /// This overload is used with LVM_GETSUBITEMRECT. The RECT is passed by reference so the
        /// control can read the request from it and write the result back into it.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int SendMessage(IntPtr hWnd, Int32 messageID, Int32 wParam, ref Win32.RECT lParam);


        /// <summary>
        /// This overload is for messages whose lParam is a plain integer, as in GetItemState.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int SendMessage(IntPtr hWnd, Int32 messageID, Int32 wParam, int lParam);      

        

        /// <summary>
        /// Gets the bounding box of the device context's current clipping region. The erase handler
        /// uses it to limit its fill.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern int GetClipBox(IntPtr hdc, out Win32.RECT lprc);

        [DllImport("User32.dll")]
        private static extern IntPtr GetDC(HandleRef hWnd);

        [DllImport("User32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
        #endregion

       

        #region public property

        /// <summary>
        /// These colours are only stored here and nothing in this class draws with them.
        /// ListViewWithImage overrides the setters to rebuild its brushes.
        /// </summary>
        public virtual Color LVNormalTextColor
        {
            get
            {
                return normalTextColor;
            }
            set
            {
                normalTextColor = value              ;
            }
        }

       public  virtual Color LVSelectedTextColor
       {
           get 
           {
               return selectedTextColor;
           }
           set
           {
               selectedTextColor = value;
           }
       }

       public  virtual Color LVSelectedItemBackColor
        {
            get
            {
                return selectedItemBackColor;
            }
            set
            {
                
                selectedItemBackColor = value;                

            }
        }

        public  virtual Color LVGridLineColor
        {
            get
            {
                return gridLineColor;
            }
            set
            {
               
                gridLineColor = value;                
            }
        }

        /// <summary>
        /// This property is not virtual, so subclasses are not told when it changes. Drawing code
        /// reads it on each use, for example as the left inset of focus frames and check boxes.
        /// </summary>
        public  int LVGridLineWidth
        {
            get
            {
                return gridLineWidth;
            }
            set
            {
                gridLineWidth = value;
            }
        }

        /// <summary>
        /// Only LargeIcon and Detais change View; any other value is stored but leaves View as it
        /// was. CustomDraw and the erase handler take over drawing only in Detais mode.
        /// </summary>
        public  LVDrawMode LVDrawMode
        {
            get
            {
                return listviewDrawMode;
            }
            set
            {
                listviewDrawMode = value;
                switch (listviewDrawMode)
                {
                    case LVDrawMode.LargeIcon:
                        this.View = View.LargeIcon;
                        break;
                    case LVDrawMode.Detais:
                        this.View = View.Details;
                        break;

                }
                this.Invalidate();//show the changes
            }
        }

        /// <summary>
        /// Row height is set through a small image list whose images are 1 pixel wide and cellSize
        /// high, since list view rows are at least as tall as their small images. The list is
        /// created and attached once, and later calls only resize it. ImageList rejects sizes
        /// outside 1 to 256.
        /// </summary>
        public int CellSize
        {
            get
            {

                return cellSize;
            }
            set
            {
                cellSize = value;
                if (imageList == null)
                {
                    imageList = new ImageList();
                    this.SmallImageList = imageList;
                }
                imageList.ImageSize = new Size(1, cellSize);               

            }
        }


        /// <summary>
        /// The value must not be null, because its ImageSize is read at once. Rows are made 4
        /// pixels taller than its images; for example, 16-pixel images give CellSize 20.
        /// </summary>
        public ImageList LVDetailsImageList
        {
            get
            {
                return detailsImageList;

            }
            set
            {
                 detailsImageList=value;
                 CellSize =  detailsImageList.ImageSize.Height+4; 
            }
        }

        /// <summary>
        /// OwnerDraw only turns off the native grid lines. The lines then come only from subclass
        /// drawing, such as ListViewWithImage's DrawSubItem.
        /// </summary>
        public LVGridLinesMode LVGridLinesMode
        {
            get 
            {
                return gridLinesMode;
            }
            set 
            {
                gridLinesMode = value;
                switch (gridLinesMode)
                { 
                    
                  case LVGridLinesMode.None :
                  case LVGridLinesMode.OwnerDraw:
                        this.GridLines = false;                
                        break;
                    case LVGridLinesMode.SystemDraw:
                        this.GridLines = true;
                        break;
                    

                }
            }
        }
       
        #endregion
       
        

        #region other private method

        /// <summary>
        /// Returns the sub-item rectangle in client coordinates. It returns Rectangle.Empty outside
        /// Details view or when there are no columns. A bad row or col throws
        /// ArgumentOutOfRangeException, and a failed message throws ArgumentException.
        /// </summary>
        private System.Drawing.Rectangle GetSubItemRect(int row, int col)
        {

            if (View != View.Details) //只在Details 视图模式下有效
                return Rectangle.Empty ;

            if (row < 0 || row >= this.Items.Count )
            {
                throw new ArgumentOutOfRangeException("OwnerDrawListView::GetSubItemRect() - row超出范围。");
            }            
            int iSubItemCount = this.Items[row].SubItems.Count;

            if (col < 0 || col >= iSubItemCount)
            {
                throw new ArgumentOutOfRangeException("OwnerDrawListView::GetSubItemRect() - col超出范围。");                
            }
            if (Columns.Count == 0)
            {
                return Rectangle.Empty;
            }           

            // LVM_GETSUBITEMRECT reads its input from the RECT: top carries the sub-item index and
            // left carries the portion flag. The control then overwrites the RECT with the result.
            // For sub-item 0 the control reports the whole row, which CustomDraw trims to the
            // column width.
            Win32.RECT rc = new Win32.RECT() ;                      
            rc.left = LVIR_BOUNDS ;            
            rc.top = col;          
            if (SendMessage (this.Handle ,LVM_GETSUBITEMRECT , row , ref rc) == 0)
            {
                throw new ArgumentException("OwnerDrawListView::GetSubItemRect() - LVM_GETSUBITEMRECT消息失败。");

            }
            return Rectangle.FromLTRB (rc.left,rc.top ,rc.right ,rc.bottom );           
        }
        #endregion
        #region 抽象方法
        /// <summary>
        /// CustomDraw calls these hooks for each visible item and each visible sub-item in Detais
        /// mode, and the defaults draw nothing. Sub-item stages return CDRF_SKIPDEFAULT, so a
        /// subclass that leaves DrawSubItem empty gets cells with no content.
        /// </summary>
        protected virtual void DrawItem(DrawListViewItemArgs  drawArgs )
        {
           
        }
        protected virtual void DrawSubItem(DrawListViewSubItemArgs drawArgs)
        {
            
        }
        /// <summary>
        /// Called after the control has processed a header divider double-click. It receives the
        /// column index taken from the notification.
        /// </summary>
        protected virtual void DividerDblClick(int columnIndex)
        {
        }
        #endregion
        
        #region 重载 WndProc方法
        /// <summary>
        /// Handles WM_ERASEBKGND, reflected notifications, WM_NOTIFY and WM_DESTROY here. Every
        /// other message goes to the base ListView.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {


                #region Nonclient Area Painting
                case (int)Win32.Consts.WM_ERASEBKGND:
                    // Outside Detais mode, or with no visible top item, the default erase runs.
                    // Otherwise this handler fills only the area not covered by rows and leaves
                    // the row pixels to custom draw.
                    if (this.LVDrawMode != LVDrawMode.Detais || this.TopItem == null || this.TopItem.Index == -1)
                    {
                        base.WndProc(ref m);
                        break;
                    }

                    // wParam carries the device context to erase. When it is zero, nothing is
                    // painted and m.Result is left as it came.
                    if (m.WParam.ToInt32() != 0)
                    {

                        Graphics g = Graphics.FromHdc(m.WParam);
                        UpdateBounds();
                        // The brush is recreated only when the client bounds change or the handle
                        // was destroyed, so a BackColor change alone does not refresh it.
                        if (oldBounds != ClientRectangle || bkBrush == null)
                        {
                            oldBounds = ClientRectangle;
                            bkBrush = new SolidBrush(BackColor);
                        }
                        try
                        {
                            // The rows' area runs from the top item's left and top edges to the
                            // summed column widths, and down to the last item's bottom, capped at
                            // the client bottom. For example, columns of 80 and 120, a top item at
                            // (0,25) and a last item bottom of 300 in a 400-high client give
                            // LTRB(0,25,200,300). Everything in the clip box outside that area is
                            // filled.
                            if (Items.Count > 0)
                            {
                                int itemWidth = 0;
                                foreach (ColumnHeader col in Columns)
                                {
                                    itemWidth += col.Width;
                                }
                                Rectangle topItemrRect = GetItemRect(TopItem.Index);
                                Rectangle lastItemRect = GetItemRect(Items.Count - 1);
                                int bottom = ClientRectangle.Bottom;
                                if (lastItemRect.Bottom < ClientRectangle.Bottom)
                                {
                                    bottom = lastItemRect.Bottom;
                                }
                                Rectangle itemRect = Rectangle.FromLTRB(topItemrRect.Left, topItemrRect.Top, itemWidth, bottom);


                                Win32.RECT rc;
                                GetClipBox(m.WParam, out rc);
                                Rectangle clientRect = Rectangle.FromLTRB(rc.left, rc.top, rc.right, rc.bottom);

                                Region remainingRegion = new Region(clientRect);
                                remainingRegion.Exclude(itemRect);
                                g.FillRegion(bkBrush, remainingRegion);
                            }
                            else
                            {
                                g.FillRectangle(bkBrush, ClientRectangle);
                            }
                            // A non-zero result tells Windows the background has already been
                            // erased.
                            m.Result = ((IntPtr)1);
                        }
                        catch (Exception ee)
                        {
                            throw ee;
                        }
                        finally
                        {
                            g.Dispose();
                        }

                    }

                    break;
                #endregion
                // The control's own notifications come back reflected as OCM_NOTIFY, and custom
                // draw arrives this way.
                case (int)Win32.Consts.OCM_NOTIFY:
                    this.WmReflectNotify(ref m);
                    break;
                // The brush is dropped after the base has destroyed the handle. The next erase on
                // a new handle finds null and builds a fresh brush.
                case (int)Win32.Consts.WM_DESTROY:
                   base.WndProc(ref m);
                   if (bkBrush != null)
                   {
                       bkBrush.Dispose();
                       bkBrush = null;
                   }
                   break;
                // WM_NOTIFY messages sent to the list view, such as those from its header, go to
                // WmNotify.
                case (int)Win32.Consts.WM_NOTIFY:
                    this.WmNotify(ref m);                   
                    break;
                default:
                   base.WndProc(ref m);
                   break;
            }

        }
        #endregion

       

        #region 消息处理方法


        /// <summary>
        /// Handles Notify and Reflect Notify messages.
        /// </summary>
        /// <param name="m">A Windows Message.</param>
        private unsafe void WmNotify(ref Message m)
        {

            // Retrieve the NMHDR object.             
            Win32.NMHDR* nmhdr = (Win32.NMHDR*)m.LParam;
            Win32.NMHEADER header;

            switch (nmhdr->code )
            {
              

              
                    // BeginUpdate stops redrawing while the base handles the double-click and
                    // DividerDblClick changes the width; EndUpdate then repaints once. Returning
                    // here keeps the message from reaching the base a second time.
                    case (int)Win32.Consts.HDN_DIVIDERDBLCLICK:
                    {             

                        base.BeginUpdate();                       
                        base.WndProc( ref m );                        
                        // Marshals lParam into a managed NMHEADER copy to read iItem, the column
                        // whose divider was double-clicked.
                        header = (Win32.NMHEADER)m.GetLParam(typeof(Win32.NMHEADER));
                        this.DividerDblClick(header.iItem);

                        base.EndUpdate();
                        return;


                }
                    default :
                       base.WndProc(ref m);
                       break;
                  
            }


        }
        /// <summary>
        /// Only NM_CUSTOMDRAW is handled here; every other reflected notification goes to the base.
        /// </summary>
        private unsafe void WmReflectNotify(ref Message m)
        {
            Win32.NMHDR* nmhdr = (Win32.NMHDR*)m.LParam;

            switch (nmhdr->code)
            {
                case (int)Win32.Consts.NM_CUSTOMDRAW:
                    this.CustomDraw(ref m);
                    break;

                default :
                    base.WndProc(ref m);
                    break;

            }
           
        }

        
        /// <summary>
        /// Answers each custom draw stage through m.Result. Any exception, from GetItemRect, the
        /// hooks or elsewhere, is caught and answered with 0 (CDRF_DODEFAULT), so the control draws
        /// that stage itself.
        /// </summary>
        private unsafe void CustomDraw(ref Message m)
        {
            #region Notification sent when drawing Listview 
            try 
            {   
                int iItemIndex;
                Rectangle rectItemBounds, rectSubItemBounds;               

                Win32.NMLVCUSTOMDRAW* nmcd =  (Win32.NMLVCUSTOMDRAW*)m.LParam;
                switch ( nmcd->nmcd.dwDrawStage )
                {

                    #region CDDS_PREPAINT
                    case (int)Win32.Consts.CDDS_PREPAINT :

                            // In Detais mode, requesting item notifications makes the control send
                            // CDDS_ITEMPREPAINT for each item. Otherwise the control draws
                            // everything by default.
                            if (this.LVDrawMode == LVDrawMode.Detais)
                            {
                                m.Result = new IntPtr((int)Win32.Consts.CDRF_NOTIFYITEMDRAW);
                            }
                            else
                            {
                                m.Result = new IntPtr((int)Win32.Consts.CDRF_DODEFAULT);
                            }
                            break;
                    #endregion
                   
	                
	               
                    #region CDDS_ITEMPREPAINT
                    case (int)Win32.Consts.CDDS_ITEMPREPAINT :

                            iItemIndex = nmcd->nmcd.dwItemSpec ;                                                      

                            rectItemBounds = this.GetItemRect( iItemIndex );                                                    

                            // Rows outside the client area are skipped without setting m.Result.
                            if( !this.ClientRectangle.IntersectsWith( rectItemBounds ) )
                                return;

                            if (this.LVDrawMode == LVDrawMode.Detais)
                            {
                                Graphics graphics = Graphics.FromHdc(nmcd->nmcd.hdc);
                                DrawListViewItemArgs drawArgs = null;
                                try
                                {
                                    //construct a ListViewItemEventArgs object
                                    drawArgs = new DrawListViewItemArgs(graphics, this.Items[iItemIndex], rectItemBounds, iItemIndex, (ListViewItemStates)(nmcd->nmcd.uItemState));

                                    // The Graphics wraps the control's device context and is
                                    // disposed right after DrawItem returns, so a subclass must
                                    // not keep it.
                                    DrawItem(drawArgs);

                                }
                                finally
                                {
                                    graphics.Dispose();
                                }

                                // Requests CDDS_SUBITEMPREPAINT for each sub-item of this row. The
                                // value equals CDRF_NOTIFYITEMDRAW.
                                m.Result = new IntPtr((int)Win32.Consts.CDRF_NOTIFYSUBITEMDRAW);

                            }
                            else 
                            {
                                m.Result = new IntPtr((int)Win32.Consts.CDRF_DODEFAULT) ;
                            }                                                   

                            break;
                    #endregion

                    #region CDDS_SUBITEMPREPAINT
                    case (int)Win32.Consts.CDDS_SUBITEMPREPAINT :

                        iItemIndex = nmcd->nmcd.dwItemSpec;                       

                        rectItemBounds = this.GetItemRect(iItemIndex);                      

                        if( !this.ClientRectangle.IntersectsWith( rectItemBounds ) )
                            return;

                        //获得需绘制子项的SubItemIndex
                        Graphics subItemGraphics = Graphics.FromHdc(nmcd->nmcd.hdc);
                        DrawListViewSubItemArgs drawSubItemArgs =null  ;
                        int subItemIndex;             

                        try
                        {
                            subItemIndex = nmcd->iSubItem;
                            // Columns with no matching sub-item get no drawing. The stage still
                            // returns CDRF_SKIPDEFAULT below, so the control leaves those cells
                            // blank.
                            if (subItemIndex < this.Items[iItemIndex].SubItems.Count)
                            {
                                rectSubItemBounds = this.GetSubItemRect(iItemIndex, subItemIndex);
                                ListViewItem item = Items[iItemIndex];
                                ColumnHeader col = Columns[subItemIndex];
                                // GetSubItemRect reports the whole row for sub-item 0, so the
                                // rectangle is cut to the first column. For example, columns of 80
                                // and 120 give a 200-wide rectangle trimmed to 80. With only one
                                // sub-item the full row width is kept.
                                if (subItemIndex == 0 && item.SubItems.Count > 1)
                                {

                                    rectSubItemBounds.Width = col.Width;
                                }
                               
                                if (ClientRectangle.IntersectsWith (rectSubItemBounds))
                                {
                                 
                                        //construct a ListViewItemEventArgs object
                                        drawSubItemArgs = new DrawListViewSubItemArgs(subItemGraphics, rectSubItemBounds, item, item.SubItems[subItemIndex],
                                            iItemIndex, subItemIndex, col,
                                            (ListViewItemStates)(nmcd->nmcd.uItemState));
                                        //custom draw the sub item

                                        DrawSubItem(drawSubItemArgs); 

                                }
                            }
                        }
                         
                        finally
                        {
                            subItemGraphics.Dispose();                           
                        }

                       // CDRF_SKIPDEFAULT stops the control from drawing the cell itself, so
                       // DrawSubItem's output is the only content.
                       m.Result = new IntPtr((int)Win32.Consts.CDRF_SKIPDEFAULT);

                        break;
                    #endregion

                    default :

                        // 0 is CDRF_DODEFAULT, so any other stage is drawn normally.
                        m.Result = IntPtr.Zero;
                        break;
                }
            }
            catch (Exception)
            {
                //ignore failed calls to GetItemRect             
                m.Result = IntPtr.Zero;
            }

            #endregion


        }

        #endregion

       

        #region other private method

        /// <summary>
        /// Sends LVM_GETITEMSTATE with the item index and the mask in lParam. It returns the state
        /// bits the control reports under that mask.
        /// </summary>
        private int GetItemState(int index)
        {
            return SendMessage(this.Handle, LVM_GETITEMSTATE, index, 0x0000FF0F);
        }
        #endregion

       

        #region enumeration and stucute

        /// <summary>
        /// Mirrors message numbers, notification codes and structures from the Win32 API. The
        /// structures are read through raw pointers, so their field order and sizes must match the
        /// native layout. C# structs default to sequential layout, which these rely on.
        /// </summary>
        private class Win32
        {  

            internal enum Consts
            {
                // 消息定义
                WM_NULL = 0x0000,
                WM_DESTROY = 0x0002,
                WM_NCPAINT = 0x0085,
                WM_ERASEBKGND = 0x0014,
                WM_NOTIFY = 0x004E,
                WM_PAINT = 0x000F,
                OCM_BASE = 0x2000,
                /// <summary>
                /// 0x2000 + 0x004E = 0x204E, the reflected form of WM_NOTIFY.
                /// </summary>
                OCM_NOTIFY = OCM_BASE + WM_NOTIFY,

                // 列表通知消息
                NM_CUSTOMDRAW =  -12,
                NM_SETFOCUS   = -(7 + 0)  ,//0xFFFFFFF9

                // ListView消息
                LVN_ITEMCHANGED = -101,

                // CustomDraw返回值
                CDRF_DODEFAULT = 0x00000000,
                CDRF_SKIPDEFAULT = 0x00000004,
                CDRF_NOTIFYITEMDRAW = 0x00000020,
                CDDS_PREPAINT = 0x00000001,
                CDDS_ITEM = 0x00010000,
                CDDS_ITEMPREPAINT = CDDS_ITEM | CDDS_PREPAINT,
                /// <summary>
                /// 0x00020000 | 0x00010001 = 0x00030001, the sub-item, item and pre-paint bits
                /// together.
                /// </summary>
                CDDS_SUBITEMPREPAINT = 0x00020000 | CDDS_ITEMPREPAINT,
                CDDS_SUBITEM = 0x00020000,
                CDRF_NOTIFYSUBITEMDRAW = 0x00000020,
                CDRF_NEWFONT = 0x00000002,
                // Header 通知消息
                HDN_ITEMCHANGED = -300 -21,
                HDN_BEGINTRACK = -300 -26,
                HDN_ENDTRACK = -300 -27,
                HDN_TRACK = -300 -28,
                /// <summary>
                /// -300 - 25 = -325.
                /// </summary>
                HDN_DIVIDERDBLCLICK = -300-25
            }
            /// <summary>
            /// HEADER控件各种消息
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public class NMHEADER
            {
                // NMHDR    hdr;   
                public IntPtr hwndFrom = IntPtr.Zero ;
                /// <summary>
                /// These fields repeat NMHDR inline, so iItem lands at the same offset as in the
                /// native NMHEADER when Message.GetLParam fills a new instance.
                /// </summary>
                public  int     idFrom = 0;
                public  int     code = 0;              

               

                /// <summary>
                /// 值发生变化的列部分
                /// </summary>
                public int iItem;

                public int iButton;
                
                /// <summary>
                /// 结构的指针，项目结构
                /// </summary>
                public IntPtr pItem;

            }

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            internal struct HDITEM
            {
                public uint mask;
                public int cxy;
                public IntPtr pszText;
                public IntPtr hbm;
                public int cchTextMax;
                public int fmt;
                public int lParam;
                public int iImage;
                public int iOrder;
            };
           
            #region Win32结构体定义
            internal struct NMCUSTOMDRAW
            {
                internal NMHDR hdr;
                internal int dwDrawStage;
                internal IntPtr hdc;
                internal RECT rc;
                internal int dwItemSpec;
                internal int uItemState;
                internal IntPtr lItemlParam;
            }

            internal struct NMHDR
            {
                internal IntPtr hwndFrom;
                internal int idFrom;
                internal int code;
            }

            /// <summary>
            /// Begins with a full NMCUSTOMDRAW, so dwDrawStage, hdc, dwItemSpec and uItemState are
            /// read through nmcd. In sub-item stages, iSubItem gives the column.
            /// </summary>
            internal struct NMLVCUSTOMDRAW
            {
                internal NMCUSTOMDRAW nmcd;
                internal int clrText;
                internal int clrTextBk;
                internal int iSubItem;
                internal int dwItemType;
                internal int clrFace;
                internal int iIconEffect;
                internal int iIconPhase;
                internal int iPartId;
                internal int iStateId;
                internal RECT rcText;
                internal uint uAlign;
            }

            internal struct RECT
            {
                internal int left;
                internal int top;
                internal int right;
                internal int bottom;
            }

            #endregion
        }

        /// <summary>
        /// These values equal the custom draw item state bits. uItemState is cast straight to
        /// ListViewItemStates, whose Selected, Focused, Hot, Marked and Indeterminate values match
        /// these bits.
        /// </summary>
        protected enum ItemStateFlag
        {
            CDIS_SELECTED = 0x0001,
            CDIS_FOCUS = 0x0010,
            CDIS_HOT = 0x0040,
            CDIS_MARKED = 0x0080,
            CDIS_INDETERMINATE = 0x0100
        }

        #endregion
    }
}
