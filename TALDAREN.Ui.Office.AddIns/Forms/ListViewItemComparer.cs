using System.Collections;
using System.Windows.Forms;

namespace TALDAREN.Ui.Office.AddIns.Forms
{
    /// <summary>
    /// Compares the text of one column of two list rows, reversed for Descending.
    /// </summary>
    public class ListViewItemComparer : IComparer
    {
        private int column;
        private SortOrder order;

        public ListViewItemComparer(int column, SortOrder order)
        {
            this.column = column;
            this.order = order;
        }

        public int Compare(object x, object y)
        {
            int result = string.Compare(((ListViewItem)x).SubItems[column].Text, ((ListViewItem)y).SubItems[column].Text);
            return (order == SortOrder.Descending) ? -result : result;
        }
    } // class ListViewItemComparer
} // namespace TALDAREN.Ui.Office.AddIns.Forms
