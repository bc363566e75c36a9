using Cytera.Mesa.Gui.DataReference;

namespace Cytera.Mesa.Gui.Controls.DataListView
{
    /// <summary>
    /// Compares two item values for a column using the IDataDisplayStrategy
    /// for comparison data in the column header.  Equality is determined by
    /// checking for display data reference equality.  Null display data values
    /// in varying combinations are also handled.  If neither display data values
    /// are null, the subclass is delegated to for comparison, so the subclass
    /// can just assume non-null data values.
    /// </summary>
    public abstract class AbstractColumnDataCompareStrategy :
        IDataListViewColumnDataCompareStrategy
    {
        /// <summary>
        /// Compare passed in data objects, which are guaranteed to be non-null.
        /// </summary>
        /// <param name="dataX">Display data for x from DataDisplayStrategy.GetDataForDisplay().</param>
        /// <param name="dataY">Display data for y from DataDisplayStrategy.GetDataForDisplay().</param>
        /// <returns>A signed number indicating the relative values of dataX and dataY.</returns>
        protected abstract int CompareNonNullData(object dataX, object dataY);

        /// <summary>
        /// Compare using DataDisplayStrategy from column header.
        /// </summary>
        /// <param name="columnHeader" type="DataListViewColumnHeader">The column header providing the display strategy.</param>
        /// <param name="x">The first item.</param>
        /// <param name="y">The second item.</param>
        /// <returns>
        /// A signed number indicating the relative values of x and y.
        /// </returns>
        public virtual int Compare(
            DataListViewColumnHeader    columnHeader,
            DataListViewItem            x,
            DataListViewItem            y
        )
        {
            // Sorts null display values before any non-null value. Values that are the same
            // reference compare equal without reaching the subclass.
            IDataDisplayStrategy        dataDisplayStrategy = columnHeader.DataDisplayStrategy;

            object                      dataForDisplayX;
            object                      dataForDisplayY;

            // Get display strategy datas for comparison.
            dataForDisplayX             = dataDisplayStrategy.GetDataForDisplay(x);
            dataForDisplayY             = dataDisplayStrategy.GetDataForDisplay(y);

            // Check for display datas being same reference, or for both display
            // values being null.
            if
            (
                   (dataForDisplayX == dataForDisplayY)
                // also handles (dataForDisplayX == null) && (dataForDisplayY == null)
            )
            {
                return 0;
            }

            // Only dataForDisplayX was null?
            if(dataForDisplayX == null)
            {
                // A null value on X only sorts first.
                return -1;
            }

            // Only dataForDisplayY was null?
            if(dataForDisplayY == null)
            {
                return 1;
            }

            return CompareNonNullData(dataForDisplayX, dataForDisplayY);
        }
    }
}
