namespace Cytera.Mesa.Gui.Controls.FormView
{
    /// <summary>
    /// The form view model of one data object, as an IDataFormViewModelFactory creates it.
    /// </summary>
    public class DataFormViewModel : FormViewModel
    {
        private object _Data;

        public DataFormViewModel(object data)
        {
            _Data = data;
        }

        public object Data
        {
            get { return _Data; }
        }
    }
}
