/*
 * Chooses an IDataDisplayStrategy for a given IDataReference.
 */
namespace Cytera.Mesa.Gui.DataReference
{
    public interface IDataDisplayStrategyFactory
    {
        IDataDisplayStrategy Create(IDataReference dataReference);
    }
}
