using System;

namespace Cytera.Mesa.Gui.DataReference
{
    /// <summary>
    /// Defines a mechansim for creating an <see cref="IDataReference"/>.
    /// </summary>
    public interface IDataReferenceFactory
    {
        /// <summary>
        /// Creates an <see cref="IDataReference"/> for a given type of data.
        /// </summary>
        /// <param name="data">The data behind the <see cref="IDataReference"/>.</param>
        /// <returns>A new <see cref="IDataReference"/>.</returns>
        IDataReference CreateDataReference(object data);


        /// <summary>
        /// Creates a typed array of <see cref="IDataReference"/>s
        /// </summary>
        /// <param name="size">Size of the array to create.</param>
        /// <returns>Array of the particular impl of <see cref="IDataReference"/>.</returns>
        IDataReference[] CreateDataReferenceArray(int size);
    }
}
