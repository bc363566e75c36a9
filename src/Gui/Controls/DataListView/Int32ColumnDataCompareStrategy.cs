namespace Cytera.Mesa.Gui.Controls.DataListView
{
    /// <summary>
    /// Compares two item Int32 values for a column using the
    /// IDataDisplayStrategy for comparison data in the column header.
    /// </summary>
    public class Int32ColumnDataCompareStrategy : AbstractColumnDataCompareStrategy
    {
        protected override int CompareNonNullData(
            object dataX,
            object dataY
        )
        {
            int?    intNullableX;
            int?    intNullableY;

            // A boxed int or int? unboxes here; any other display type throws
            // InvalidCastException.
            intNullableX = (int?)dataX;
            intNullableY = (int?)dataY;

            return intNullableX.Value.CompareTo(intNullableY.Value);
        }
    }
}
