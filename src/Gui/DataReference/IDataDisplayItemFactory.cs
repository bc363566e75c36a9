/*
 * Extends IDataReferenceFactory with DataDisplayItem creation from data or text, typed arrays, and
 * a text-to-data lookup.
 */
namespace Cytera.Mesa.Gui.DataReference
{
    public interface IDataDisplayItemFactory : IDataReferenceFactory
    {
        DataDisplayItem CreateDataDisplayItem(object data);


        object GetDataForText(string text);

        DataDisplayItem CreateDataDisplayItem(string text);


        DataDisplayItem[] CreateDataDisplayItemArray(int size);
    }
}
