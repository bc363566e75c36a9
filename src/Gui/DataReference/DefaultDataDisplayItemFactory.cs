/*
 * A display item factory that relies only on the given display strategy; it maps no text back to
 * data, so GetDataForText returns null for any input.
 */
using Cytera.Mesa.Gui.DataReference;

namespace Cytera.Mesa.Gui.DataReference {
  public class DefaultDataDisplayItemFactory : AbstractDataDisplayItemFactory {

    public DefaultDataDisplayItemFactory(IDataDisplayStrategy dataDisplayStrategy) : base(dataDisplayStrategy) {
    }

    #region IDataDisplayItemFactory Members

    public override object GetDataForText(string text) {
      return null;
    }

    #endregion
  }
} 
