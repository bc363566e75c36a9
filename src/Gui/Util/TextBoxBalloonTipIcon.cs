namespace Cytera.Mesa.Gui.Util
{
    /// <summary>
    /// Icon to display on the left side of a balloon tip for a text box.
    /// </summary>
    /// <exclude/>
    public enum TextBoxBalloonTipIcon : int
    {
        /// <summary>
        /// No icon.
        /// </summary>
        None = 0,

        /// <summary>
        /// Display an information icon.
        /// </summary>
        Info = 1,

        /// <summary>
        /// Display a warning icon.
        /// </summary>
        Warning = 2,

        /// <summary>
        /// Display an error icon.
        /// </summary>
        Error = 3,
    }
}
