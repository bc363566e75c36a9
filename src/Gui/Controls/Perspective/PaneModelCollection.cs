/*
 * Keeps an ordered list of PaneModel objects on top of CollectionBase's untyped List, with typed
 * add, remove and lookup, and array copies of all panes or of the panes of one type.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Cytera.Mesa.Gui.Util;

namespace Cytera.Mesa.Gui.Controls.Perspective {
	public class PaneModelCollection : System.Collections.CollectionBase {
		public PaneModelCollection() {}

		/// <summary>
		/// Returns the pane it was given, so a caller can add and keep a reference in one
		/// expression; a pane already in the list is added again.
		/// </summary>
		public PaneModel Add( PaneModel pane ) {
			List.Add( pane );
			return pane;
		}

		public void Remove( PaneModel pane ){
			List.Remove( pane );
		}

		public bool Contains(PaneModel pane) {
			return List.Contains(pane);
		}

		public PaneModel this[int i] { 
			get { return (PaneModel)List[i]; }
		}

		public PaneModel[] GetValues() {
			PaneModel[] pm = new PaneModel[List.Count];
			List.CopyTo(pm, 0);
			return pm;
		}

		/// <summary>
		/// The panes of the given type, in collection order.
		/// </summary>
		public PaneModel[] GetValues(PaneType paneType) {
			ArrayList panes = new ArrayList();
			foreach (PaneModel pane in List) {
				if (pane.Pane.PaneType == paneType) {
					panes.Add(pane);
				}
			}
			return (PaneModel[])panes.ToArray(typeof(PaneModel));
		}
	}
}
