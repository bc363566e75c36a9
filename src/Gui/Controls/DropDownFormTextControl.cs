/*
 * Provides a text field whose drop-down is a DropDownForm and opens it when the button is pressed.
 */
namespace Cytera.Mesa.Gui.Controls
{
    using Cytera.Mesa.Gui.Controls;
    using System.Windows.Forms;
    using System.ComponentModel;


    public class DropDownFormTextControl : DropDownTextControl
    {
        public DropDownFormTextControl(DropDownForm dropDownForm) : base(dropDownForm)
        {
        }

        [Category("Drop Down")]
        protected DropDownForm DropDownForm
        {
            get
            {
                return DropDown as DropDownForm;
            }
        }




        /// <summary>
        /// The base call focuses the text box before the drop-down is shown.
        /// </summary>
        protected override void OnActionButtonMouseDown(MouseEventArgs e)
        {
            base.OnActionButtonMouseDown(e);
            ShowDropDown();
        }
    }
}
