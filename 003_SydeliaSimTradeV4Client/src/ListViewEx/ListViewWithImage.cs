/*
 * A list view that custom draws each Details cell through an off-screen bitmap, with an optional
 * image per cell, optional picture check boxes in the first column and owner-drawn grid lines.
 * Brushes and pens are built once in the constructor and rebuilt by the overridden colour setters.
 * DrawSubItem, which OwnerDrawListView calls for each visible cell, only reads them. Per-cell
 * images live in each item's Tag as an ItemData array indexed by column. The SetItemImage
 * overloads write that array and DrawSubItem reads it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Sydelia.SimTradeV4.Client.ListViewEx
{
    public class ListViewWithImage : OwnerDrawListView
    {

        /// <summary>
        /// Holds one cell's optional image. A null entry or a null ItemImage means no image is
        /// drawn for that column.
        /// </summary>
        private class ItemData
        {
            public Image ItemImage = null;
        }
        #region 内部变量定义
        private Brush backBrush = null;
        private Brush selectedBrush = null;
        private Brush normalTextBrush = null;
        private Brush selectedTextBrush = null;
        private Pen linePen = null;
        private Image uncheckImage = null;
        private Image checkedImage = null;
        /// <summary>
        /// These are the size in pixels of the check box images and the gap left before and after
        /// check boxes, images and text.
        /// </summary>
        private const int checkBoxWidth = 13;
        private const int drawMargin = 4;
        private Pen focusPen = null ;

        private	StringFormat leftFormat;
        private StringFormat centerFormat;
        private StringFormat rightFormat;

        
        #endregion


        #region constructor

        public ListViewWithImage()
            : base()
        {
            leftFormat = CreatStringFormat(StringAlignment.Near);
            centerFormat = CreatStringFormat(StringAlignment.Center);
            rightFormat = CreatStringFormat(StringAlignment.Far );
            backBrush = new SolidBrush(this.BackColor);
            selectedBrush = new SolidBrush(this.LVSelectedItemBackColor);
            normalTextBrush = new SolidBrush(this.LVNormalTextColor);
            selectedTextBrush = new SolidBrush(this.LVSelectedTextColor);
            // The pen takes its width from LVGridLineWidth at this moment. That property is not
            // overridden, so changing the width later does not rebuild the pen until
            // LVGridLineColor is set again.
            linePen = new Pen(this.LVGridLineColor,LVGridLineWidth );
            focusPen = new Pen(Color.Black );
            focusPen.DashStyle  = DashStyle.Dot ;
            // Both files are looked up relative to the current working directory. DrawSubItem
            // draws picture check boxes only when both were found.
            if (System.IO.File.Exists("checkbox1.png"))
            {
                uncheckImage = Image.FromFile("checkbox1.png");
            }
            if (System.IO.File.Exists("checkbox2.png"))
            {
                checkedImage = Image.FromFile("checkbox2.png");
            }
            
        }

        /// <summary>
        /// Text drawn with these formats is centred vertically, kept on one line and cut with an
        /// ellipsis when it does not fit.
        /// </summary>
        private StringFormat CreatStringFormat(StringAlignment alignment)
        {
            StringFormat sf = new StringFormat();
            sf.Alignment = alignment;
            sf.LineAlignment = StringAlignment.Center;
            sf.FormatFlags = StringFormatFlags.NoWrap;
            sf.Trimming = StringTrimming.EllipsisCharacter;
            return sf;
        }
        #endregion

        /// <summary>
        /// Each overridden colour setter disposes the cached GDI+ object it replaces before
        /// building a new one from the value, so later drawing uses the new colour.
        /// </summary>
        public override Color LVGridLineColor
        {
            get
            {
                return base.LVGridLineColor;
            }
            set
            {
                base.LVGridLineColor = value;
                if (linePen != null)
                {
                    linePen.Dispose();
                }
                linePen = new Pen  (value,LVGridLineWidth);

            }
        }

        public override Color BackColor 
        {
            get
            {

                return base.BackColor ;
            }
            set
            {
                base.BackColor = value ;
                if (backBrush != null)
                {
                    backBrush.Dispose();

                }
                backBrush = new SolidBrush(value);
            }
            
        }

        public override Color LVSelectedItemBackColor
        {
            get
            {
                return base.LVSelectedItemBackColor;
            }
            set
            {
                base.LVSelectedItemBackColor = value;
                if (selectedBrush != null)
                {
                    selectedBrush.Dispose();
                }
                selectedBrush = new SolidBrush(value);               

            }
        }

        public override Color LVNormalTextColor
        {
            get
            {
                return base.LVNormalTextColor;
            }
            set
            {
                base.LVNormalTextColor = value;
                if (normalTextBrush != null)
                {
                    normalTextBrush.Dispose();
                
                }
                normalTextBrush = new SolidBrush (value );
                

            }
        }

        public override Color LVSelectedTextColor
        {
            get
            {
                return base.LVSelectedTextColor;
            }
            set
            {
                base.LVSelectedTextColor = value;
                if (selectedTextBrush != null)
                {
                    selectedTextBrush.Dispose();

                }
                selectedTextBrush = new SolidBrush(value);
              

            }
        }
          /// <summary>
          /// Runs after the base list view has handled the header divider double-click (see
          /// OwnerDrawListView.WmNotify). It adds 30 pixels to whatever width the column has by
          /// then.
          /// </summary>
          protected override  void DividerDblClick(int columnIndex)
          {

              this.Columns[columnIndex].Width += 30;
          }
        
        #region 绘制方法
        

        /// <summary>
        /// Each cell is first drawn into a bitmap of the cell's size, in local coordinates starting
        /// at (0,0), and then copied to the screen at the top-left of Bounds. rect begins as the
        /// whole cell. Its left edge moves right past each element drawn, but its width is not
        /// reduced.
        /// </summary>
        protected override void DrawSubItem(DrawListViewSubItemArgs drawArgs)
        {

            //绘制背景
            Rectangle rect = new Rectangle(0, 0, drawArgs.Bounds.Width, drawArgs.Bounds.Height );
            int w = rect.Width -1;
            int h =rect.Height - 1 ;
            Bitmap memBitmap = new Bitmap(rect.Width , rect.Height );
            Graphics memGraphics = Graphics.FromImage(memBitmap );

            //绘制背景
            if ((drawArgs.ItemState & ListViewItemStates.Focused) == ListViewItemStates.Focused)
            {
                if ((drawArgs.ItemState & ListViewItemStates.Selected) == ListViewItemStates.Selected)
                {
                    memGraphics.FillRectangle(selectedBrush, rect);
                }
                else
                {
                    memGraphics.FillRectangle(backBrush, rect);
                }
                //绘制虚线框
                Rectangle frameRect = rect;
                // With a 100x18 cell and grid width 1, the frame sits at (-1,0) with size 100x16.
                // Its left edge falls outside the bitmap, its right edge lands on x=99, and its
                // bottom stays clear of the grid line at y=17.
                frameRect.Offset(-LVGridLineWidth, 0);
                frameRect.Height -= LVGridLineWidth + 1;

                memGraphics.DrawRectangle(focusPen, frameRect);
            }
            else
            {
                memGraphics.FillRectangle(backBrush, rect);
            }

            if (this.CheckBoxes && drawArgs.ColumnIndex == 0)
            {                

                if(checkedImage!=null &&uncheckImage !=null )
                {
                    // The box is 13 pixels square, 4 pixels right of the grid line, and centred on
                    // ptCenter.Y (13/2 is 6 in integer division). With grid width 1 it spans x 5
                    // to 18, and the text starts at 22.
                    Rectangle imgRect = new Rectangle(LVGridLineWidth + drawMargin, drawArgs.ptCenter.Y - checkBoxWidth / 2, checkBoxWidth, checkBoxWidth);
                    if (drawArgs.Item.Checked)
                    {
                        memGraphics.DrawImage(checkedImage, imgRect);

                    }
                    else
                    {
                        memGraphics.DrawImage(uncheckImage, imgRect);

                    }
                    rect.Location = new Point(imgRect.Right + drawMargin, rect.Top);
                }
                else
                {
                    // Without both images no check box is drawn, but the text still starts at the
                    // normal margin.
                    rect.Location = new Point(LVGridLineWidth + drawMargin, rect.Top);
                                    
                }
            }
            else
            {
                rect.Location = new Point(LVGridLineWidth + drawMargin, rect.Top);
            }


            //绘制单元图片
            ItemData[] datas = (ItemData[])drawArgs.Item.Tag;

            // Tag must be null or an ItemData array, as set by SetItemImage. Anything else makes
            // the cast throw, and CustomDraw's catch then leaves the cell to the control's default
            // drawing.
            if (datas != null)
            {
                // Columns past the end of the array, such as ones added after the array was
                // created, have no image.
                ItemData data = drawArgs.ColumnIndex < datas.Length ? datas[drawArgs.ColumnIndex] : null;

                if (data != null && data.ItemImage != null)
                {
                    // The image is drawn at its own pixel size, centred on ptCenter.Y. The text is
                    // then moved to 4 pixels past the image's right edge.
                    Rectangle imgRect = new Rectangle(rect.Left, drawArgs.ptCenter.Y - data.ItemImage.Height / 2, data.ItemImage.Width, data.ItemImage.Height);
                    memGraphics.DrawImage(data.ItemImage, imgRect);
                    rect.Location = new Point(imgRect.Right + drawMargin, rect.Top);

                }
            }

            //绘制文本
            string txt = drawArgs.SubItem.Text;
          
            // Selection chooses only the text brush. The text uses the control's Font and left
            // alignment, not the sub-item's font or the column's alignment.
            if ((drawArgs.ItemState & ListViewItemStates.Selected) == ListViewItemStates.Selected)
            {
                memGraphics.DrawString(txt, this.Font , selectedTextBrush, rect,leftFormat );
            }
            else
            {
                memGraphics.DrawString(txt, this.Font, normalTextBrush, rect,leftFormat);
            }
            //绘制边框
            if (LVGridLinesMode == LVGridLinesMode.OwnerDraw)
            {
                // w and h are the last pixel column and row of the cell. A 100x18 cell gets a
                // bottom line at y=17 and a right line at x=99.
                memGraphics.DrawLine(linePen, new Point(0, h), new Point(w, h));
                memGraphics.DrawLine(linePen, new Point(w, 0), new Point(w, h));
            }                      

            //Copy memGraphics to graphics
            drawArgs.Graphics.DrawImage(memBitmap , drawArgs.Bounds.Left , drawArgs.Bounds.Top );

            // The bitmap is disposed together with its graphics.
            memGraphics.Dispose();
            memBitmap.Dispose();



        }
        #endregion


        /// <summary>
        /// The item's Tag is replaced with the ItemData array, so the Tag cannot hold anything
        /// else. A new array is sized to the current column count. col must be below that count, or
        /// below the length of an array created earlier; otherwise the assignment throws
        /// IndexOutOfRangeException. Nothing is invalidated, so the image appears when the item is
        /// next painted.
        /// </summary>
        public void SetItemImage(int row, int col, Image image)
        {

            ListViewItem item = this.Items[row];
            if (item == null)
                return;
            ItemData[] datas = (ItemData[])item.Tag;
            if (datas == null)
            {
                datas = new ItemData[this.Columns.Count];               
            }
            ItemData data = new ItemData ();
            data.ItemImage = image;
            datas[col] = data;
            item.Tag = datas;          

        }


        /// <summary>
        /// A negative index is ignored silently, and so is an index past the end when
        /// LVDetailsImageList is set. With no LVDetailsImageList, the Images access throws. The
        /// catch turns that, or any failure in the inner SetItemImage such as a bad row or column,
        /// into an ArgumentException with the same message.
        /// </summary>
        public void SetItemImage(int row, int col, int imageIndex)
        {
            if (imageIndex < 0 || (this.LVDetailsImageList != null && imageIndex >= this.LVDetailsImageList.Images.Count))
            {
                return;
            }
            try 
            {
                Image img = this.LVDetailsImageList.Images[imageIndex];
                this.SetItemImage(row, col, img);
            }
            catch (Exception )
            {
                throw new ArgumentException("ListViewWithImage()::SetItemImage() - 请检查在使用该函数之前是否设置了LVDetailsImageList。");

            }
        }
       
        
    }
}
