/*
 * A list strip item that wraps any data object and takes its text and images from a display
 * strategy. Setting Data refreshes the display through the strategy and then raises DataChanged;
 * setting IsCut fades the image and raises IsCutChanged.
 */
using System;
using Cytera.Mesa.Gui.DataReference;

namespace Cytera.Mesa.Gui.Controls.DataListStrip {
  public class DataListStripItem : ListStripItem, IDataDisplayItem {

    private object _Data;
    private IDataDisplayStrategy _DataDisplayStrategy;
    private Boolean _IsCut;
    
    public DataListStripItem(object data, IDataDisplayStrategy dataDisplayStrategy) {
      // Assigned before Data because a non-null data value immediately triggers RefreshDisplay,
      // which calls into the strategy.
      _DataDisplayStrategy = dataDisplayStrategy;
      this.Data = data;
    }

    public virtual DataListStripControl DataListStrip {
      get { return ListStrip as DataListStripControl; }
    }

    #region IDataDisplayItem Members

    /// <summary>
    /// Get or set the data reference data.
    /// Changing the value of this property
    /// results in a DataChanged event being fired.
    /// </summary>
    public object Data {
      get { return _Data; }
      set {
        // Only a null-to-null assignment is skipped; any other, even the same object again,
        // refreshes and raises DataChanged.
        if (_Data != null || value != null) {
          object originalData = _Data;
          _Data = value;
          OnDataChanged(new DataChangedEventArgs(originalData, _Data));
        }
      }
    }

    public IDataDisplayStrategy DataDisplayStrategy {
      get { return _DataDisplayStrategy; }
    }

    #endregion

    ///<summary>
    ///The string representation of an item in the list strip.
    ///</summary>
    public override string ToString() {
      return this.GetType().Name + ": {" + this.Data + "}";
    }

    public Boolean IsCut {
      get { return _IsCut; }
      set {
        // Returning on no change means IsCutChanged fires only when the value actually flips.
        if (_IsCut == value) {
          return;
        }
        _IsCut = value;
        DrawImageFaded = value;
        OnIsCutChanged(EventArgs.Empty);
      }
    }

    public virtual void RefreshDisplay() {
      Text = DataDisplayStrategy.GetText(this);
      Image = DataDisplayStrategy.GetImage(this);
      ImageIndex = DataDisplayStrategy.GetImageIndex(this);
    }

    public event DataChangedEventHandler DataChanged;
    /// <summary>
    /// The refresh runs before subscribers are notified, so handlers already see the new Text,
    /// Image and ImageIndex.
    /// </summary>
    protected virtual void OnDataChanged(DataChangedEventArgs e) {
      RefreshDisplay();
      if (DataChanged != null) {
        DataChanged(this, e);
      }
    }

    public event EventHandler IsCutChanged;
    protected virtual void OnIsCutChanged(EventArgs e) {
      if (IsCutChanged != null) {
        IsCutChanged(this, e);
      }
    }

  }
} 
