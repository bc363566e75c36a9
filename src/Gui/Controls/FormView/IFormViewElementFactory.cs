using Cytera.Mesa.Gui.DataReference;

namespace Cytera.Mesa.Gui.Controls.FormView
{
    /// <summary>
    /// Handler signature for events that concern one form view element.
    /// </summary>
    public delegate void FormViewElementEventHandler(object sender,  FormViewElementEventArgs e );

    /// <summary>
    /// The <see cref="IDataFormViewModelFactory" /> interface declares a class
    /// can produce a <see cref="DataFormViewModel"/> and contained
    /// <see cref="IFormViewElement"/>s.
    /// </summary>
    public interface IDataFormViewModelFactory : IDataReferenceFactory
    {
        /// <summary>
        /// Create a <see cref="DataFormViewModel"/> given the data behind it.
        /// </summary>
        /// <param name="data">The data behind the <see cref="DataFormViewModel"/> 
        /// to be created.</param>
        /// <returns>The created <see cref="DataFormViewModel"/>.</returns>
        DataFormViewModel Create(object data);


        /// <summary>
        /// Given the attributes of the underlying data, determine the appropriate
        /// <see cref="IFormViewElement" /> to create and configure with the
        /// attributes.
        /// </summary>
        /// <param name="elementData">The element data.</param>
        /// <returns>The value of the form view element.</returns>
        IFormViewElement CreateElement(DataFormViewModel dataFormViewModel, object elementData);
    }
}
