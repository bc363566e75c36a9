/*
 * Base for descriptors that tell a data list whether it is read only and what to select first;
 * subclasses decide membership through ShouldContainData, whose nullable result the code here does
 * not interpret.
 */
namespace Cytera.Mesa.Gui.Controls.DataListView {
  public abstract class AbstractDataListDescriptor : IDataListDescriptor {

    private bool _DataListReadOnly;
    private object _InitiallySelectedData;

    public AbstractDataListDescriptor(bool dataListReadOnly) : this(dataListReadOnly, null) {
    }

    public AbstractDataListDescriptor(bool dataListReadOnly, object initiallySelectedData) {
      _DataListReadOnly = dataListReadOnly;
      this.InitiallySelectedData = initiallySelectedData;
    }

    public abstract bool? ShouldContainData(object data);

    #region IDataListDescriptor Members

    public bool DataListReadOnly {
      get { return _DataListReadOnly; }
    }

    /// <summary>
    /// Writable so the list view can clear it after applying the initial selection once.
    /// </summary>
    public object InitiallySelectedData {
      get { return _InitiallySelectedData; }
      set { _InitiallySelectedData = value; }
    }

    #endregion
  }
} 
