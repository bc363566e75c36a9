/*
 * Event data for the model's range events, holding the very element array the caller passed in.
 */
using System;

namespace Cytera.Mesa.Gui.Controls.FormView
{
    /// <summary>
    /// Carries the elements a model event concerns.
    /// </summary>
    public class FormViewElementRangeEventArgs : EventArgs
    {
        private IFormViewElement[] _Elements;

        public FormViewElementRangeEventArgs(IFormViewElement[] elements)
        {
            _Elements = elements;
        }

        public IFormViewElement[] Elements
        {
            get { return _Elements; }
        }
    }
}
