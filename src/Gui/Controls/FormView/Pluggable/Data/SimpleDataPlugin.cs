/*
 * Data plugin that holds nothing: Value is always null and StoreValue discards what it is given.
 */
namespace Cytera.Mesa.Gui.Controls.FormView.Pluggable.Data
{
	public class SimpleDataPlugin : AbstractDataPlugin
	{
		public override object Value
		{
			get
			{
				return null;
			}
		}

		public override void StoreValue(object value)
		{
			//nothing
		}
	}
}
