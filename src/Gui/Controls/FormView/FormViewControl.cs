using System.Drawing;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls.FormView
{
    /// <summary>
    /// The public form view: holds one FormViewElementsControl and hands on what a caller needs
    /// to show, edit and close a form, its model, its colour and its element events.
    /// </summary>
    public class FormViewControl : BorderedPanel
    {
        private FormViewElementsControl _FormViewElementsControl;

        public FormViewControl()
        {
            _FormViewElementsControl = new FormViewElementsControl();
            _FormViewElementsControl.Dock = DockStyle.Fill;
            // The element images are built from the base colour, so the panel has one from the
            // start.
            _FormViewElementsControl.BaseColor = SystemColors.ActiveCaption;
            Controls.Add(_FormViewElementsControl);
        }

        public FormViewModel FormViewModel
        {
            get { return _FormViewElementsControl.FormViewModel; }
            set { _FormViewElementsControl.FormViewModel = value; }
        }

        public Color BaseColor
        {
            get { return _FormViewElementsControl.BaseColor; }
            set { _FormViewElementsControl.BaseColor = value; }
        }

        public event FormViewElementCancelEventHandler ElementClosing
        {
            add { _FormViewElementsControl.ElementClosing += value; }
            remove { _FormViewElementsControl.ElementClosing -= value; }
        }

        public event FormViewElementEventHandler ElementClosed
        {
            add { _FormViewElementsControl.ElementClosed += value; }
            remove { _FormViewElementsControl.ElementClosed -= value; }
        }

        public event FormViewElementEventHandler ElementValueChanged
        {
            add { _FormViewElementsControl.ElementValueChanged += value; }
            remove { _FormViewElementsControl.ElementValueChanged -= value; }
        }
    }
}
