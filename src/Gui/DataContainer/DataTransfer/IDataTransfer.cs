namespace Cytera.Mesa.Gui.DataContainer.DataTransfer
{
    /// <summary>
    /// Events of what is allowed and occuring during drag.
    /// </summary>
    public enum DataTransferActionType
    {
        /// <summary>
        /// Objects can be copied with the clipboard, not pasted without creation.
        /// </summary>
        Copy,


        /// <summary>
        /// Objects have been cut with the clipboard, and can be pasted with 
        /// moving semantics.
        /// </summary>
        Cut,


        /// <summary>
        /// Objects are being dragged, not available to the clipboard.
        /// </summary>
        Drag
    }


    /// <summary>
    /// Interface for data that's being cut/copy/pasted/dropped.
    /// </summary>
    public interface IDataTransfer
    {
        object Data { get; }
        /// <summary>
        /// Data and descriptor are set in one call, so they stay paired for the same transfer.
        /// </summary>
        void SetData(object data, DataTransferDescriptor descriptor);

        /// <summary>
        /// Read-only; the descriptor changes only through SetData, together with the data.
        /// </summary>
        DataTransferDescriptor Descriptor { get; }
    }
}
