namespace Cytera.Mesa.Gui.Controls
{
    using System.ComponentModel;
    using System.Windows.Forms;


    /// <summary>
    /// Text field whose action button opens a DropDownWindow.
    /// </summary>
    public class DropDownWindowTextControl : DropDownTextControl
    {
        public DropDownWindowTextControl(DropDownWindow dropDownWindow) : base(dropDownWindow)
        {
        }

        [Category("Drop Down")]
        protected DropDownWindow DropDownWindow
        {
            get
            {
                return DropDown as DropDownWindow;
            }
        }

        /// <summary>
        /// A press on the button of the open drop-down has already closed it through the window's
        /// outside-click filter, which recorded where; that press does not open it again.
        /// </summary>
        protected override void OnActionButtonMouseDown(MouseEventArgs e)
        {
            base.OnActionButtonMouseDown(e);

            DropDownWindow dropDownWindow = DropDownWindow;
            if (dropDownWindow != null && !dropDownWindow.HideCauseMousePosition.IsEmpty &&
                RectangleToScreen(ActionButtonControl.Bounds).Contains(dropDownWindow.HideCauseMousePosition))
            {
                dropDownWindow.HideCauseMousePosition = System.Drawing.Point.Empty;
                return;
            }

            ShowDropDown();
        }
    }
}
