/*
 * Base for text controls with an ellipsis action button that opens a browser. A click or
 * double-click raises the cancellable Browse event through OnBrowse, and overrides run their
 * dialog only if no handler cancelled. Browsing is skipped while the control is disabled or
 * read-only.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls
{
    public abstract class AbstractBrowserTextControl : ActionButtonTextControl
    {
        public AbstractBrowserTextControl() : base()
        {
            ActionButtonImageType = ImageType.Ellipsis;
        }

        public event CancelEventHandler Browse;
        protected virtual void OnBrowse(CancelEventArgs e)
        {
            if (Browse != null)
            {
                Browse(this, e);
            }
        }

        protected override void OnActionButtonClick(EventArgs e)
        {
            base.OnActionButtonClick(e);
            DoBrowse();
        }

        protected override void OnActionButtonDoubleClick(EventArgs e)
        {
            base.OnActionButtonDoubleClick(e);
            DoBrowse();
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            SelectAll();
        }

        protected virtual string GetInitialBrowseLocation()
        {
            if (!string.IsNullOrEmpty(Text))
            {
                return Text;
            }

            // With empty text, the clipboard's text becomes the starting location, and that text
            // may also be empty.
            return Clipboard.GetText();
        }

        private void DoBrowse()
        {
            if (Enabled && !ReadOnly)
            {
                // A fresh CancelEventArgs is used for each browse, so one cancellation does not
                // carry over to the next.
                OnBrowse(new CancelEventArgs());
            }
        }
    }
}
