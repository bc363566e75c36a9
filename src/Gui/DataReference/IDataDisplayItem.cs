using System;
using System.Drawing;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.DataReference
{
    /// <summary>
    /// This interface declares a class can provide human-readable
    /// data that can be displayed given a <see cref="IDataReference"/>.
    /// </summary>
    public interface IDataDisplayItem : IDataReference
    {
        #region DisplayDataProperties

        /// <summary>
        /// The text to be displayed for this item.
        /// </summary>
        string Text
        {
            get;
        }


        /// <summary>
        /// The image to be displayed for this item.
        /// </summary>
        Image Image
        {
            get;
        }


        /// <summary>
        /// Gets or sets if the item is in a cut state.
        /// </summary>
        bool IsCut
        {
            get;
			// Settable so a cut can mark items; IsCutChanged reports the change, so items can be
			// drawn differently.
			set;
        }

        #endregion DisplayDataProperties


        #region DisplayDataEvents

        event EventHandler IsCutChanged;

        #endregion DisplayDataEvents


        #region DisplayDataMethods

        /// <summary>
        /// Call after the data behind the item changes, so the displayed values can be brought up
        /// to date.
        /// </summary>
        void RefreshDisplay();
        #endregion DisplayDataMethods
    }
}
