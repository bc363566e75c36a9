namespace Cytera.Mesa.Gui.Controls.Perspective
{
    /// <summary>
    /// Encapsulates the creation of ViewModels from their persisted stores.
    /// </summary>
    public interface IViewModelFactory
    {
        /// <summary>
        /// Builds a view model from its persisted view.
        /// </summary>
        ViewModel Create(View view);
    }
}
