using System.Drawing;
using System.Windows.Forms;

namespace Sydelia.SimTradeV4.Client.ListViewEx
{
    /// <summary>
    /// ListViewSubItem绘制事件参数
    /// </summary>
    public class DrawListViewSubItemArgs
    {
        #region 属性

        #region ItemCenterPoint 绘制区域中心点坐标

        /// <summary>
        /// 绘制区域中心点坐标
        /// </summary>
        public Point ItemCenterPoint
        {
            // This property returns the same value as the public readonly field ptCenter. Both
            // stay fixed once the object is built.
            get { return ptCenter; }
        }

        /// <summary>
        /// 绘制区域中心点坐标
        /// </summary>
        public readonly Point ptCenter;

        #endregion


        #region Bounds 获取所绘制项的字项目的区域

        /// <summary>
        /// 获取所绘制项的字项目的区域
        /// </summary>
        public Rectangle Bounds
        {
            // This area is the sub-item cell, not the whole row.
            get { return bounds; }
        }

        /// <summary>
        /// 获取所绘制项的字项目的区域
        /// </summary>
        private readonly Rectangle bounds;

        #endregion


        #region ColumnIndex 获取字项目列的索引以进行绘制

        /// <summary>
        /// 获取字项目列的索引以进行绘制
        /// </summary>
        public int ColumnIndex
        {
            // Use this column index together with Header; SubItem belongs to that column.
            get { return columnIndex; }
        }

        /// <summary>
        /// 所绘制字项目列的编号索引
        /// </summary>
        private readonly int columnIndex;

        #endregion


        #region Graphics 获取用于绘制字项目的 Graphics 的对象

        /// <summary>
        /// 获取用于绘制字项目的 Graphics 的对象
        /// </summary>
        public Graphics Graphics
        {
            // This is the Graphics object passed in for this drawing pass. Don't keep it after the
            // draw call returns.
            get { return graphics; }
        }

        /// <summary>
        /// 绘制 GDI+ 对象
        /// </summary>
        private readonly Graphics graphics;

        #endregion


        #region Header 获取 ColumnHeader 以进行绘制

        /// <summary>
        /// 获取 ColumnHeader 以进行绘制
        /// </summary>
        public ColumnHeader Header
        {
            // This is the header of the column being drawn.
            get { return header; }
        }

        /// <summary>
        /// 要绘制的列表列表头
        /// </summary>
        private readonly ColumnHeader header;

        #endregion


        #region Item 要绘制的ListView控件表项

        /// <summary>
        /// 要绘制的 ListView 控件表项
        /// </summary>
        public ListViewItem Item
        {
            // The row that owns SubItem. ItemIndex is its index in the list.
            get { return item; }
        }

        /// <summary>
        /// 所绘制列表视图项的字项目
        /// </summary>
        private readonly ListViewItem item;

        #endregion


        #region ItemIndex 所绘制字项目的编号索引

        /// <summary>
        /// 所绘制字项目的编号索引
        /// </summary>
        public int ItemIndex
        {
            // Index of the row being drawn.
            get { return itemIndex; }
        }

        /// <summary>
        /// 所绘制字项目的编号索引
        /// </summary>
        private readonly int itemIndex;

        #endregion


        #region ItemState 要绘制的表项状态

        /// <summary>
        /// 要绘制的表项状态
        /// </summary>
        public ListViewItemStates ItemState
        {
            // Flags such as Selected or Focused that tell how the row should look.
            get { return itemState; }
        }

        /// <summary>
        /// 要绘制的表项状态
        /// </summary>
        private readonly ListViewItemStates itemState;

        #endregion


        #region SubItem 要绘制的 ListView 控件字项目

        /// <summary>
        /// 要绘制的 ListView 控件字项目
        /// </summary>
        public ListViewItem.ListViewSubItem SubItem
        {
            // This is the cell inside Item at ColumnIndex that is to be drawn.
            get { return subItem; }
        }

        /// <summary>
        /// 所绘制的列表视图项的字项目
        /// </summary>
        private readonly ListViewItem.ListViewSubItem subItem;

        #endregion

        #endregion


        #region 构造函数

        public DrawListViewSubItemArgs(Graphics graphics, Rectangle bounds, ListViewItem item, ListViewItem.ListViewSubItem subItem,
            int itemIndex, int columnIndex, ColumnHeader header, ListViewItemStates itemState)
        {
            this.graphics = graphics;
            this.bounds = bounds;
            this.item = item;
            this.subItem = subItem;
            this.itemIndex = itemIndex;
            this.columnIndex = columnIndex;
            this.header = header;
            this.itemState = itemState;
            // The centre is taken within the cell, since the cell is drawn on a bitmap of its own
            // size before it is copied to Bounds.
            this.ptCenter = new Point(bounds.Width / 2, bounds.Height / 2);
        }

        #endregion
    }
}
