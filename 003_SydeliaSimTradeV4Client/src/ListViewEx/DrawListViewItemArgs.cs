/*
 * Carries the Graphics, item, bounds, index and state of one list view item being custom drawn,
 * and offers helpers that paint its background, selection, focus frame, text and check box. All
 * values are fixed at construction. In Detais mode OwnerDrawListView builds one per visible item
 * and passes it to DrawItem. DrawBackground and DrawSelectedAndFocusRectangle paint at (0,0) on a
 * Graphics the caller supplies, so they suit an off-screen surface the size of Bounds. The other
 * drawing methods use the stored Graphics and Bounds directly.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Sydelia.SimTradeV4.Client.ListViewEx
{
    public class DrawListViewItemArgs
    {

        private readonly Rectangle bounds;
        private readonly Graphics graphics;
        private readonly ListViewItem item;
        private readonly int itemIndex;
        private readonly ListViewItemStates state;


        public Rectangle Bounds
        {
            get
            {
                return bounds;
            }
        }
        public Graphics Graphics
        {
            get
            {
                return graphics;
            }
        }
        public ListViewItem Item
        {
            get
            {
                return item;
            }
        }
        public int ItemIndex
        {
            get
            {
                return itemIndex;
            }
        }
        public ListViewItemStates State
        {
            get
            {
                return state;
            }
        }
        public DrawListViewItemArgs(Graphics graphics, ListViewItem item, Rectangle bounds, int itemIndex, ListViewItemStates state)
        {
            this.graphics = graphics;
            this.item = item;
            this.bounds = bounds;
            this.itemIndex = itemIndex;
            this.state = state;
        }

        public  void DrawBackground(Graphics memGraphics)
        {
            using (Brush bkBrush = new SolidBrush(this.item.BackColor))
            {

                Rectangle rect = new Rectangle(new Point(0, 0), new Size(Bounds.Width, Bounds.Height));
                memGraphics.FillRectangle(bkBrush, rect);

            }


        }

        /// <summary>
        /// Fills the area when either the Selected or the Focused bit is set in State. With neither
        /// bit set, nothing is drawn.
        /// </summary>
        public void DrawSelectedAndFocusRectangle(Graphics memGraphics, Color color)
        {
            if ((this.State & ListViewItemStates.Selected) == ListViewItemStates.Selected ||
               (this.State & ListViewItemStates.Focused) == ListViewItemStates.Focused )
            {
                using (Brush seleBrush = new SolidBrush(color))
                {

                    Rectangle rect = new Rectangle(new Point(0, 0), new Size(Bounds.Width, Bounds.Height));
                    memGraphics.FillRectangle(seleBrush, rect);

                }

            }


        }

        /// <summary>
        /// The item must belong to an OwnerDrawListView, because the cast result is used without a
        /// check. Bounds is a struct copy, so moving it here leaves the stored bounds untouched.
        /// For example, bounds (10,20,100,18) with grid width 1 becomes location (11,21), width 99,
        /// height 18.
        /// </summary>
        public void DrawFocusRectangle()
        {
            if ((state & ListViewItemStates.Focused) == ListViewItemStates.Focused)
            {
                OwnerDrawListView listView = this.Item.ListView as OwnerDrawListView;
                Rectangle bounds = this.Bounds;
                bounds .Location =  new Point(bounds.Left +  listView.LVGridLineWidth , bounds.Top + listView.LVGridLineWidth);
                bounds.Width -= listView.LVGridLineWidth ;
                ControlPaint.DrawFocusRectangle(this.Graphics, bounds, item.ForeColor, item.BackColor);
            }
           
        }

        public void DrawText()
        {
            this.DrawText(StringFormat.GenericDefault);
        }
        /// <summary>
        /// Draws the item text in the item's colour and font across the whole Bounds. The
        /// parameterless overload uses StringFormat.GenericDefault.
        /// </summary>
        public void DrawText(StringFormat format)
        {
            Brush brush = new SolidBrush (this.item.ForeColor );
            
            this.Graphics.DrawString(this.item.Text, this.item.Font,brush, this.Bounds , format);
            brush.Dispose();
        }

        /// <summary>
        /// The 14x14 box sits 4 pixels plus the grid line width to the right of the left edge, and
        /// is centred vertically. With height 18 its top is Top + 9 - 7 = Top + 2. This also
        /// requires an OwnerDrawListView owner.
        /// </summary>
        public void DrawCheckBox()
        {
            OwnerDrawListView listView = this.Item.ListView as OwnerDrawListView;
            Rectangle rect = new Rectangle(this.Bounds.Left + 4 + listView.LVGridLineWidth, this.Bounds.Top + this.Bounds.Height / 2 - 7,14,14);
            if (item.Checked)
            {
                ControlPaint.DrawCheckBox(this.Graphics, rect, ButtonState.Checked);
            }
            else
            {
                ControlPaint.DrawCheckBox(this.Graphics, rect, ButtonState.Normal );
            }

        }
        /// <summary>
        /// The bounds are narrowed only in Details view without FullRowSelect. They become the
        /// measured size of the first sub-item's text, keeping the original X and Y. Every other
        /// case returns originalBounds unchanged.
        /// </summary>
        public Rectangle UpdateBounds(Rectangle originalBounds, bool drawText)
        {

            Rectangle bounds = originalBounds;

            if (this.item.ListView.View == View.Details  )
            {
                if (!this.item.ListView.FullRowSelect && this.item.SubItems.Count  > 0)
                {
                    ListViewItem.ListViewSubItem subItem = this.item.SubItems[0];
                    Size size = this.Graphics.MeasureString(subItem.Text, subItem.Font).ToSize();
                    bounds = new Rectangle(originalBounds.X, originalBounds.Y, size.Width, size.Height);
                }
            }
            return bounds;
        }
    }
}
