/*
 * Holds a data object for a view, wraps it in a data reference made by a pluggable factory, and
 * keeps the view's Title and ShortTitle in step with the data and an optional title provider.
 * Setting Data stores the value, refreshes the title and view control, rebuilds the reference,
 * then raises DataChanged. When the reference reports new data, the model adopts it and raises
 * ReferencedDataChanged instead. If the reference is disposed from elsewhere, the model disposes
 * itself.
 */
using System;

using Cytera.Mesa.Gui.DataReference;
using Cytera.Mesa.Gui.DataContainer;

namespace Cytera.Mesa.Gui.Controls.Perspective.DataView
{
	public class DataViewModel : ViewModel
	{
		private object _Data;
		private System.Type _DataType;
		/// <summary>
		/// Owned by this model: replaced, with the old one disposed, whenever Data or
		/// DataReferenceFactory changes.
		/// </summary>
		private IDataReference _DataReference;
		private IDataReferenceFactory _DataReferenceFactory;
		private IDataViewTitleProvider _DataViewTitleProvider;
		private DataContainer.DataContainer _OriginDataContainer;

		public DataViewModel( View view, System.Type dataType ) : base( view )
		{
			_DataType = dataType;
		}

		public System.Type DataType { get { return _DataType; } }
		public object Data
		{
			get { return _Data; }
			set
			{
				// Object comparison here is by reference, so an equal but distinct object still
				// counts as a change.
				if( _Data != value )
				{
					object oldData = _Data;
					SetData( value );
					SetDataReference( value );

					// don't fire the DataChanged event until we have called SetDataReference,
					// because otherwise someone might be depending on a DataReference that will not be
					// available yet.
					OnDataChanged( new DataChangedEventArgs( oldData, _Data ) );
				}
			}
		}
		
		public IDataReferenceFactory DataReferenceFactory
		{
			get	{return _DataReferenceFactory; }
			set
			{ 
				// Swapping the factory rebuilds the reference for the current Data; a null factory
				// leaves no reference at all.
				if( _DataReferenceFactory != value )
				{
					_DataReferenceFactory = value;
					SetDataReference( Data );
					OnDataReferenceFactoryChanged( EventArgs.Empty );
				}
			}
		}

		public IDataViewTitleProvider DataViewTitleProvider
		{
			get { return _DataViewTitleProvider; }
			set
			{
				if( _DataViewTitleProvider != value )
				{
					if( _DataViewTitleProvider != null )
					{
						_DataViewTitleProvider.Disposed -= new EventHandler( DataViewTitleProvider_Disposed );
						_DataViewTitleProvider.DataViewTitleChanged -= new EventHandler( DataViewTitleProvider_DataViewTitleChanged );
						// Handlers are removed first so this Dispose call cannot fire
						// DataViewTitleProvider_Disposed and re-enter this setter.
						_DataViewTitleProvider.Dispose();
					}

					_DataViewTitleProvider = value;

					if( _DataViewTitleProvider != null )
					{
						// Handlers are attached after Initialize, so title changes raised during
						// Initialize are missed, but UpdateTitle below covers them.
						_DataViewTitleProvider.Initialize( this );
						_DataViewTitleProvider.Disposed += new EventHandler( DataViewTitleProvider_Disposed );
						_DataViewTitleProvider.DataViewTitleChanged += new EventHandler( DataViewTitleProvider_DataViewTitleChanged );
					}

					UpdateTitle();

					OnDataViewTitleProviderChanged( EventArgs.Empty );
				}
			}
		}

		public DataContainer.DataContainer OriginDataContainer
		{
			get { return _OriginDataContainer; }
			set
			{
				if( _OriginDataContainer != value )
				{
					if( _OriginDataContainer != null )
					{
						// The origin container is only unhooked, never disposed, because the model
						// does not own it.
						_OriginDataContainer.Disposed -= new EventHandler( OriginDataContainer_Disposed );
					}

					_OriginDataContainer = value;

					if( _OriginDataContainer != null )
					{
						_OriginDataContainer.Disposed += new EventHandler( OriginDataContainer_Disposed );
					}

					OnOriginDataContainerChanged( EventArgs.Empty );
				}
			}
		}

		protected IDataReference DataReference { get { return _DataReference; } }
		
		public event DataChangedEventHandler DataChanged;
		public event DataChangedEventHandler ReferencedDataChanged;
		public event EventHandler DataViewTitleProviderChanged;
		public event EventHandler DataReferenceFactoryChanged;
		public event EventHandler OriginDataContainerChanged;

		public override string ToString()
		{
			return GetType().Name + ": {" + Data + "}";
		}
		
		protected virtual void OnDataChanged( DataChangedEventArgs e )
		{
			if( DataChanged != null )
				DataChanged( this, e );
		}
	
		protected virtual void OnReferencedDataChanged( DataChangedEventArgs e )
		{
			if( ReferencedDataChanged != null )
				ReferencedDataChanged( this, e );
		}

		protected virtual void OnDataViewTitleProviderChanged( EventArgs e )
		{
			if( DataViewTitleProviderChanged != null )
				DataViewTitleProviderChanged( this, e );
		}

		protected virtual void OnDataReferenceFactoryChanged( EventArgs e )
		{
			if( DataReferenceFactoryChanged != null )
				DataReferenceFactoryChanged( this, e );
		}

		protected virtual void OnOriginDataContainerChanged( EventArgs e )
		{
			if( OriginDataContainerChanged != null )
				OriginDataContainerChanged( this, e );
		}

		protected virtual void SetDataReference( object data )
		{
			if( _DataReference != null )
			{
				_DataReference.DataChanged -= new DataChangedEventHandler( DataReference_DataChanged );
				_DataReference.Disposed -= new EventHandler( DataReference_Disposed );

				// The reference can already be disposed, e.g. when its own Disposed event led to
				// Dispose and back here through DisposeManagedResources.
				if( !_DataReference.IsDisposed )
				{
					_DataReference.Dispose();
				}

				_DataReference = null;
			}

			if( data != null && DataReferenceFactory != null )
				_DataReference = DataReferenceFactory.CreateDataReference( data );

			if( _DataReference != null )
			{
				_DataReference.DataChanged += new DataChangedEventHandler( DataReference_DataChanged );
				_DataReference.Disposed += new EventHandler( DataReference_Disposed );
			}
		}

		protected virtual void SetData( object data )
		{
			_Data = data;
			UpdateTitle();
			// The view control may not exist yet, in which case only the stored data and title
			// change.
			if( ViewControl != null )
			{
				UpdateViewControl();
			}
		}

		protected virtual void UpdateTitle()
		{
			// default to the display name
			string workingTitle = View.DisplayName;

			// then try the display name of the view
			if( DisplayName != null )
				workingTitle = DisplayName;

			// finally, override with title provider
			string dataTitle = null;
			string dataShortTitle = null;
			bool bNeedsPrefix = true;
			if( DataViewTitleProvider != null )
			{
				dataTitle = DataViewTitleProvider.DataViewTitle;
				dataShortTitle = DataViewTitleProvider.DataViewShortTitle;
				if( string.IsNullOrEmpty( dataShortTitle ) )
				{
					dataShortTitle = dataTitle;
				}
				// A provider with a complete title replaces the prefixed form entirely instead of
				// being joined to the view name.
				bNeedsPrefix = !DataViewTitleProvider.ProvidesCompleteTitle;
			}
			else if( Data != null )
			{
				dataTitle = Data.ToString( );
				dataShortTitle = dataTitle;
			}
			
			string t = workingTitle;
			string st = workingTitle;
			// Example: view name "Chart", no provider, Data text "Run 7" gives "Run 7 - Chart" for
			// both; a complete-title provider giving "A" and an empty short title gives "A" for
			// both.
			if( !bNeedsPrefix )
			{
				t = dataTitle;
				st = dataShortTitle;
			}
			else
			{
				// With no provider and null Data, dataTitle stays null, so both titles fall back
				// to the working title alone.
				if( !string.IsNullOrEmpty( dataTitle ) )
				{
					t = dataTitle + " - " + workingTitle;
				}
				if( !string.IsNullOrEmpty( dataShortTitle ) )
				{
					st = dataShortTitle + " - " + workingTitle;
				}
			}
			ShortTitle = st;
			Title = t;
		}

		protected override void OnDisplayNameChanged( EventArgs e )
		{
			// The title is recomputed before the base raises the event, so handlers already see
			// the new Title.
			UpdateTitle();
			base.OnDisplayNameChanged( e );
		}

		protected override void DisposeManagedResources()
		{
			// The reference is dropped first so its Disposed event can no longer reach this model
			// while the rest is released.
			SetDataReference( null );
			OriginDataContainer = null;
			// The setter unhooks the provider before disposing it, so it is disposed once.
			DataViewTitleProvider = null;

			base.DisposeManagedResources();
		}

		private void DataReference_DataChanged( object sender, DataChangedEventArgs e )
		{
			// SetData is used instead of the Data setter so the reference is not rebuilt and
			// DataChanged is not raised for data that came from it.
			SetData( e.NewData );
			OnReferencedDataChanged( e );
		}

		private void DataReference_Disposed( object sender, EventArgs e )
		{
			// The model cannot outlive its reference, so it disposes itself.
			Dispose();
		}

		private void OriginDataContainer_Disposed( object sender, EventArgs e )
		{
			// Clearing through the setter also unhooks the handler and raises
			// OriginDataContainerChanged.
			OriginDataContainer = null;
		}

		private void DataViewTitleProvider_Disposed( object sender, EventArgs e )
		{
			// Going through the setter also unhooks the handlers, refreshes the title and raises
			// DataViewTitleProviderChanged.
			DataViewTitleProvider = null;
		}

		private void DataViewTitleProvider_DataViewTitleChanged( object sender, EventArgs e )
		{
			UpdateTitle();
		}
	}
}
