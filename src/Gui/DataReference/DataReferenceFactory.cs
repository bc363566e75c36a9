/*
 * Creates data references through explicit interface members, so callers must hold an
 * IDataReferenceFactory to use them.
 */
namespace Cytera.Mesa.Gui.DataReference {
  public class DataReferenceFactory : IDataReferenceFactory {
    #region IDataReferenceFactory Members

    IDataReference IDataReferenceFactory.CreateDataReference(object data) {
      return new DataReference(data);
    }

    IDataReference[] IDataReferenceFactory.CreateDataReferenceArray(int size) {
      // The array's slots start out null, and its runtime type is DataReference[], so storing
      // another IDataReference implementation throws ArrayTypeMismatchException.
      return new DataReference[size];
    }

    #endregion
  }
} 
