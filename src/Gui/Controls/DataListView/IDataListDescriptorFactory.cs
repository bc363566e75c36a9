namespace Cytera.Mesa.Gui.Controls.DataListView
{
    /// <summary>
    /// Creates instances of a <see cref="IDataListDescriptor"/>.
    /// </summary>
    public interface IDataListDescriptorFactory
    {
        /// <summary>
        /// Creates an instance of an <see cref="IDataListDescriptor"/> type.
        /// </summary>
        /// <seealso cref="IDataListDescriptor" />
        IDataListDescriptor CreateDataListDescriptor();
    }
}
