using System.Windows.Forms;

namespace SELTARIX.Components.Extensions
{
    public static class ListViewExtensions
    {
        private const string ascending = " \u25B2", descending = " \u25BC";

        /// <summary>
        /// Marks the sort column with an arrow after its header text (managed, without the
        /// header control's native sort flags) and takes the mark off the other columns.
        /// </summary>
        public static void SetSortIcon(this ListView listView, int columnIndex, SortOrder order)
        {
            foreach (ColumnHeader column in listView.Columns)
            {
                if (column.Text.EndsWith(ascending) || column.Text.EndsWith(descending))
                    column.Text = column.Text.Substring(0, column.Text.Length - ascending.Length);
                if (column.Index == columnIndex && order != SortOrder.None)
                    column.Text += order == SortOrder.Ascending ? ascending : descending;
            }
        }
    }
}
