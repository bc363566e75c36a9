namespace Cytera.Mesa.Gui.Controls.FormView
{
    /// <summary>
    /// The results of a validation on a given <see cref="IFormViewElement"/>
    /// </summary>
    public enum ValidationResultType
    {
        /// <summary>
        /// The element is valid
        /// </summary>
        Valid,

        /// <summary>
        /// The element is not valid
        /// </summary>
        Error,

        /// <summary>
        /// The element is valid, but there is some point of which the user should be notified.
        /// </summary>
        Warning,

        /// <summary>
        /// The element has added information, but is not valid.
        /// </summary>
        Information
    }
}
