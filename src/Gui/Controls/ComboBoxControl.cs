namespace Cytera.Mesa.Gui.Controls
{
    using System;
    using System.Windows.Forms;
    using Cytera.Mesa.Gui.DataReference;
    using Cytera.Mesa.Gui.DataReference.Collections;


    /// <summary>
    /// Drop-down field whose drop-down lists items to choose from; choosing one sets Data and
    /// Text. The items are shown with the control's DataDisplayItemFactory, by default the data's
    /// own text.
    /// </summary>
    public class ComboBoxControl : DropDownWindowTextControl
    {
        private DataListBox _ItemListBox;

        public ComboBoxControl(DropDownWindow dropDownWindow) : base(dropDownWindow)
        {
            DataDisplayItemFactory = new DefaultDataDisplayItemFactory(new ReflectionDataDisplayStrategy(null, null, -1, null, null));

            _ItemListBox = new DataListBox();
            _ItemListBox.DataList = CreateItems(new DefaultDataReferenceList(_ItemListBox.Items), new ItemReferenceFactory(this));
            _ItemListBox.Click += new EventHandler(ItemListBox_Click);
            dropDownWindow.Content = _ItemListBox;
        }

        /// <summary>
        /// The items the drop-down lists.
        /// </summary>
        public DataList Items
        {
            get
            {
                return _ItemListBox.DataList;
            }
        }

        /// <summary>
        /// Steps Data and Text to the item after the current one, from the last back to the first.
        /// </summary>
        public void SelectNextItem()
        {
            if (Items.Count == 0)
                return;

            int index = Items.IndexOf(Data);
            Data = Items[(index + 1) % Items.Count];
        }

        protected virtual DataList CreateItems(IDataReferenceList innerList, IDataReferenceFactory dataReferenceFactory)
        {
            return new DataList(innerList, dataReferenceFactory);
        }

        protected override bool HandleBeforeShowDropDown()
        {
            _ItemListBox.SelectedIndex = Items.IndexOf(Data);
            return base.HandleBeforeShowDropDown();
        }

        protected override void AcceptDropDownValueHook()
        {
            int index = _ItemListBox.SelectedIndex;
            if (index >= 0)
                Data = Items[index];
        }

        private void ItemListBox_Click(object sender, EventArgs e)
        {
            AcceptDropDownValue();
        }

        /// <summary>
        /// Makes the list's items with the control's current DataDisplayItemFactory.
        /// </summary>
        private class ItemReferenceFactory : IDataReferenceFactory
        {
            private ComboBoxControl _Owner;

            public ItemReferenceFactory(ComboBoxControl owner)
            {
                _Owner = owner;
            }

            public IDataReference CreateDataReference(object data)
            {
                return _Owner.DataDisplayItemFactory.CreateDataReference(data);
            }

            public IDataReference[] CreateDataReferenceArray(int size)
            {
                return _Owner.DataDisplayItemFactory.CreateDataReferenceArray(size);
            }
        }
    }
}
