namespace Cytera.Mesa.Gui.Controls.Perspective
{
    /// <summary>
    /// Vertical is listed first, so it is the default pane type.
    /// </summary>
    public enum PaneType
    {
        /// <summary>
        /// Component of horizontal splitters.
        /// </summary>
        Vertical,


        /// <summary>
        /// Component of vertical splitters.
        /// </summary>
        Horizontal,


        /// <summary>
        /// Component of a document area.
        /// </summary>
        Document
    }
}
