using System;

namespace Cytera.Mesa.Gui.Controls.FormView
{
    #region FormViewElementEventArgs class
    /// <summary>
    /// Event arguments for <see cref="FormViewElement"/> element event raising.
    /// </summary>
    /// <remarks>
    /// Event arguments for events raised by a FormViewElement should extend from this class.
    /// </remarks>
    public class FormViewElementEventArgs : EventArgs
    {
        /// <summary>
        /// Null when the parameterless constructor is used.
        /// </summary>
        private IFormViewElement _Element;

        /// <summary>
        /// Constructor.
        /// </summary>
        public FormViewElementEventArgs()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="element">The element the event refers to.</param>
        public FormViewElementEventArgs(IFormViewElement element)
        {
            _Element = element;
        }

        /// <summary>
        /// The element the event refers to.
        /// </summary>
        public virtual IFormViewElement Element
        {
            get
            {
                return _Element;
            }
        }
    }
    #endregion
}
