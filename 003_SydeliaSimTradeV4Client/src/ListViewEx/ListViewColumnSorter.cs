/*
 * Sorts ListViewItem objects by the text of one subitem column, compared case-insensitively, in
 * the direction held in LVOrderOfSort. A caller sets LVSortColumn and LVOrderOfSort, and Compare
 * reads both on every call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Sydelia.SimTradeV4.Client.ListViewEx
{
    /// <summary>
    /// 列排序器
    /// </summary>
    public class ListViewColumnSorter : IComparer
    {
        private int columnToSort;
        private SortOrder orderOfSort;
        private CaseInsensitiveComparer objectCompare;
        /// <summary> 
        /// 获取或设置按照哪一列排序 
        /// </summary> 
        public int LVSortColumn
        {
            get { return this.columnToSort; }
            set { this.columnToSort = value; }
        }
        /// <summary> 
        /// 获取或设置排序方式 
        /// </summary> 
        public SortOrder LVOrderOfSort
        {
            get { return this.orderOfSort; }
            set { this.orderOfSort = value; }
        }

        /// <summary> 
        /// 构造函数 
        /// </summary> 
        public ListViewColumnSorter()
        {
            this.columnToSort = 0;
            // With SortOrder.None, Compare returns 0 for every pair, so nothing is reordered until
            // a direction is set.
            this.orderOfSort = SortOrder.None;
            this.objectCompare = new CaseInsensitiveComparer();
        }
        /// <summary> 
        /// 这个方法是由IComparer接口继承而来，比较两个对象 
        /// </summary> 
        public int Compare(object x, object y)
        {
            int compareResult;
            ListViewItem a, b;
            a = (ListViewItem)x;
            b = (ListViewItem)y;
            // Both items need a subitem at columnToSort, and index 0 is the item's own text.
            // Values are compared as strings, so in Ascending order "10" comes before "9".
            compareResult = this.objectCompare.Compare(a.SubItems[this.columnToSort].Text, b.SubItems[this.columnToSort].Text);
            if (this.orderOfSort == SortOrder.Ascending)
            {
                return compareResult;
            }
            else if (this.orderOfSort == SortOrder.Descending)
            {
                // Negating flips the order. Comparing "apple" with "Banana" gives a negative
                // value, so Descending returns a positive one and puts "Banana" first.
                return (-compareResult);
            }
            else
            {
                return 0;
            }
        }
    }
}
