namespace Cytera.Mesa.Gui.Controls.DataListStrip
{
	using System;
	using System.ComponentModel;

	using Cytera.Mesa.Gui.DataReference.Collections;

	/// <summary>
	/// Summary description for DataListStripControl.
	/// </summary>
	public class DataListStripControl : ListStripControl
	{
		#region Constructors and Destructors
		public DataListStripControl()
		{
		}
		#endregion Constructors and Destructors

		#region Properties and Events
		private DataList _DataList;
		/// <summary>
		/// Hidden from designer serialization because the list is set at runtime and may be
		/// assigned only once.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataList DataList
		{
			get
			{
				return _DataList;
			}
			set
			{
				// Once set, the list cannot be swapped; any later assignment throws, even
				// assigning null.
				if (_DataList != null)
				{
					throw new InvalidOperationException("DataList is already set");
				}
				_DataList = value;
			}
		}

		private DataList _SelectedDataList;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataList SelectedDataList
		{
			get
			{
				return _SelectedDataList;
			}
			set
			{
				_SelectedDataList = value;
			}
		}
		#endregion Properties and Events

		#region Methods
		protected override void Dispose(bool disposing)
		{
			// Repeated Dispose calls skip the clearing and go straight to the base class.
			if (!this.IsDisposed)
			{
				if (disposing)
				{
					// Dispose of data lists
					if (this.DataList != null)
					{
						this.DataList.Clear();
					}
					if (SelectedDataList != null)
					{
						SelectedDataList.Clear();
					}
				}
			}
			base.Dispose(disposing);
		}
		#endregion Methods
	}
}
