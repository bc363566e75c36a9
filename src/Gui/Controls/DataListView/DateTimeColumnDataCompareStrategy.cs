using System;

namespace Cytera.Mesa.Gui.Controls.DataListView
{
	/// <summary>
	/// DateTime column compare strategy.
	/// </summary>
	public class DateTimeColumnDataCompareStrategy : AbstractColumnDataCompareStrategy
	{
		/// <summary>
		/// Compares two non-null date and time values.
		/// </summary>
		/// <param name="dataX">The first value.</param>
		/// <param name="dataY">The second value.</param>
		/// <returns>The relative order of the two values.</returns>
		protected override int CompareNonNullData(object dataX, object dataY)
		{
			// Unboxing casts: anything other than a boxed DateTime throws InvalidCastException.
			DateTime dateX = (DateTime)dataX;
			DateTime dateY = (DateTime)dataY;

			return dateX.CompareTo(dateY);
		}
	}
}
