namespace Cytera.Mesa.Gui.Controls.DataListView
{
    /// <summary>
    /// Compares two <see cref="DataListViewItem"/> objects for sorting in a 
    /// <see cref="DataListView"/> control.  The sorting is performed with regard to data and
    /// the <see cref="DataListViewColumnHeader" />.
    /// </summary>
    public interface IDataListViewColumnDataCompareStrategy
    {
        /// <summary>
        /// Compares two data list view items.
        /// </summary>
        /// <param name="columnHeader">The column the rows are compared by</param>
        /// <param name="x">The first row to compare</param>
        /// <param name="y">The second row to compare</param>
        /// <returns>The result of the compare</returns>
        int Compare(DataListViewColumnHeader columnHeader, DataListViewItem x, DataListViewItem y);
    }
}
