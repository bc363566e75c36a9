namespace Cytera.Mesa.Gui.Controls.Perspective
{
    /// <summary>
    /// Provides a mechanism for caching pairs of ViewModels and ViewControls.
    /// </summary>
    public interface IViewControlFactory
    {
        /// <summary>
        /// Returns a new view control, and caches a reference to
        /// it, and its view model.
        /// </summary>
        ViewControl Create(ViewModel viewModel);


        /// <summary>
        /// Gets a view control corresponding to the specified view model and removes it
        /// from the store cache.
        /// </summary>		
        ViewControl GetCreated(ViewModel viewModel);


        /// <summary>
        /// Removes a saved pair of view model/view control.
        /// </summary>
        void RemoveCreated(ViewModel viewModel);
    }
}
