namespace Cytera.Mesa.Gui {
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;

	/// <summary>
	/// The ApplicationMessageFilter class helps process specific window messages
	/// by providing a pipeline for filtering.
	/// </summary>
	public sealed class ApplicationMessageFilter : IMessageFilter {
		/// <summary>
		/// One filter per application; created lazily on first use with no locking, so it is meant
		/// to be reached from the UI thread only.
		/// </summary>
		private static ApplicationMessageFilter _Instance;
		private IDictionary<Int32, MessageEventHandler> _MessageEventHandlerMap;

		public static ApplicationMessageFilter Instance {
			get {
				if ( _Instance == null ) {
					_Instance = new ApplicationMessageFilter();
				}
				return _Instance;
			}
		}

		private ApplicationMessageFilter() {
			_MessageEventHandlerMap = new Dictionary<Int32, MessageEventHandler>();
		}

		/// <summary>
		/// Return true to filter
		/// </summary>
		bool IMessageFilter.PreFilterMessage( ref Message m ) {
			// Paint messages pass straight through so a registered handler can never swallow a
			// repaint.
			Int32 msg = m.Msg;

			// Check for paint message:
			if ( msg == PlatformUtils.WM_PAINT ) {
				return false;
			}

			// Fast fail if no handler
			if ( !_MessageEventHandlerMap.ContainsKey( msg ) ) {
				return false;
			}

			// Get the handler
			MessageEventHandler mh = _MessageEventHandlerMap[ msg ];

			// Dispatch the event
			MessageEventArgs mea = new MessageEventArgs( ref m );
			// Handlers share one args object, so the last handler to set Filter decides whether
			// the message is consumed.
			mh( this, mea );

			return mea.Filter;
		}

		public void AddMessageFilter( MessageEventHandler h, Int32 msg ) {
			// The filter is hooked into the application only while at least one message has a
			// handler.
			if ( _MessageEventHandlerMap.Count == 0 ) {
				Install();
			}

			// Update message filter map
			MessageEventHandler mh = null;
			if ( _MessageEventHandlerMap.ContainsKey( msg ) ) {
				mh = _MessageEventHandlerMap[ msg ];
			}
			// Removing before adding keeps a handler from being registered twice for the same
			// message, so repeated calls fire it once.
			mh -= h;
			mh += h;
			_MessageEventHandlerMap[ msg ] = mh;
		}

		public void RemoveMessageFilter( MessageEventHandler h, Int32 msg ) {
			// Look up message
			if ( !_MessageEventHandlerMap.ContainsKey( msg ) ) {
				return;
			}

			// Update message filter map
			MessageEventHandler mh = _MessageEventHandlerMap[ msg ];
			mh -= h;
			// A null delegate means the last handler for this message is gone, so the entry is
			// dropped rather than kept empty.
			if ( mh == null ) {
				_MessageEventHandlerMap.Remove( msg );
				if ( _MessageEventHandlerMap.Count == 0 ) {
					Uninstall();
				}
			} else {
				_MessageEventHandlerMap[ msg ] = mh;
			}
		}

		private void Install() {
			// Removing first keeps the application from holding this filter twice if Install runs
			// again.
			Uninstall();
			Application.AddMessageFilter( this );
		}

		private void Uninstall() {
			Application.RemoveMessageFilter( this );
		}
	}
}
