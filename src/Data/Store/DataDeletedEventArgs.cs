namespace Cytera.Mesa.Data.Store {
  using System;

  /// <summary>
  /// Event arguments used when data is deleted from a data store.
  /// </summary>
  public sealed class DataDeletedEventArgs : EventArgs {
    /// <summary>
    /// Stored as given, null included. Its type depends on the store that raises the event.
    /// </summary>
    private object    _Id;
    /// <summary>
    /// Constructs a new instance of the <code>DataDeletedEventArgs</code> class.
    /// </summary>
    /// <param name="id">
    /// Identification of the data that was deleted.
    /// </param>
    public DataDeletedEventArgs(object id) {
      _Id = id;
    }

    /// <summary>
    /// Gets the identification of the data that was deleted as
    /// an instance of <see cref="System.Object"/>.
    /// </summary>
    public object Id {
      get { return _Id; }
    }
  }
}
