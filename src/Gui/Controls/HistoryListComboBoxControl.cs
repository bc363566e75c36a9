namespace Cytera.Mesa.Gui.Controls
{
    using Cytera.Mesa.Gui.DataReference;
    using Cytera.Mesa.Gui.DataReference.Collections;


    /// <summary>
    /// Combo box whose items are a HistoryList: the data last added first, up to its capacity.
    /// </summary>
    public class HistoryListComboBoxControl : ComboBoxControl
    {
        public HistoryListComboBoxControl(DropDownWindow dropDownWindow) : base(dropDownWindow)
        {
        }

        public virtual void AddDataToHistory()
        {
            Items.Add(Data);
        }

        protected override DataList CreateItems(IDataReferenceList innerList, IDataReferenceFactory dataReferenceFactory)
        {
            return new HistoryList(innerList, dataReferenceFactory);
        }
    }
}
