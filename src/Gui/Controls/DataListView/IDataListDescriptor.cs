namespace Cytera.Mesa.Gui.Controls.DataListView
{
    /// <summary>
    /// Specifies the behavior of a <see cref="DataListView"/> that is bound to
    /// a <see cref="Cytera.Mesa.Data.Store.IDataStore"/>.
    /// </summary>
    public interface IDataListDescriptor
    {
        /// <summary>
        /// Gets a value indicating whether the <see cref="DataListView"/> bound
        /// to this desriptor is editable.
        /// </summary>
        /// <value><c>true</c> if the <see cref="DataListView"/> is editable;
        /// otherwise, <c>false</c>.</value>
        bool DataListReadOnly { get; }

        /// <summary>
        /// Determines whether or not a specified data object should be contained
        /// within the <see cref="DataListView"/> that is bound to this descriptor.
        /// </summary>
        /// <param name="data">The object that should be checked for containership.</param>
        /// <returns>True if the object is in the managed collection, false if not,
        /// and null if the descriptor can not determine containership.</returns>
        bool? ShouldContainData(object data);


        /// <summary>
        /// Gets or sets the object that should be selected when the
        /// <see cref="DataListView.DataStore"/> is set to the <see cref="DataListView"/> 
        /// that is bound to this descriptor.
        /// </summary>
        object InitiallySelectedData { get; set; }
    }
}
