using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls.Perspective {
    /// <summary>
    /// Strip of pane elements that, while AutoVisible is set, shows itself only when some element
    /// is visible and not a minimized pane.
    /// </summary>
    public class PaneStripModel : IPaneStripElement {
        #region Internal Collection Class
        
        /// <summary>
        /// Provides access to managing <see cref="PaneStripModel"/> instances.
        /// </summary>
        public class PaneStripElementCollection : System.Collections.CollectionBase {
            #region Events

            /// <summary>
            /// Occurs when a <see cref="PaneStripModel"/> is inserted into the collection.
            /// </summary>
            public event PaneStripElementEventHandler PaneStripElementInserted;

            /// <summary>
            /// Occurs when a <see cref="PaneStripModel"/> is removed from the collection.
            /// </summary>
            public event PaneStripElementEventHandler PaneStripElementRemoved;

            /// <summary>
            /// Occurs when the collection is about to clear.
            /// </summary>
            public event EventHandler PaneStripElementsClearing;

            /// <summary>
            /// Occurs when the collection has cleared.
            /// </summary>
            public event EventHandler PaneStripElementsCleared;

            #endregion

            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="PaneStripModel.PaneStripElementCollection"/> class.
            /// </summary>
            internal PaneStripElementCollection() {
            }

            #endregion

            #region Methods
            
            /// <summary>
            /// Adds a new <see cref="PaneStripModel"/> to the collection.
            /// </summary>
            /// <returns>The <see cref="PaneStripModel"/> that was added.</returns>
            public IPaneStripElement Add(IPaneStripElement paneStripElement) {
                List.Add(paneStripElement);
                return paneStripElement;
            }

            /// <summary>
            /// Removes a <see cref="PaneStripModel"/> from the collection.
            /// </summary>
            /// <param name="paneStripElement">The <see cref="PaneStripModel"/> to remove.</param>
            public void Remove(IPaneStripElement paneStripElement) {
                List.Remove(paneStripElement);
            }

            /// <summary>
            /// Determines whether the collection contains a specific <see cref="PaneStripModel"/>.
            /// </summary>
            /// <param name="paneStripElement">The <see cref="PaneStripModel"/> to look for.</param>
            /// <returns>True if the PaneStripModel exists in the collection, otherwise false.</returns>
            public bool Contains(IPaneStripElement paneStripElement) {
                return List.Contains(paneStripElement);
            }

            /// <summary>
            /// Gets the <see cref="PaneStripModel"/> at the specified index.
            /// </summary>
            /// <value>The <see cref="PaneStripModel"/>.</value>
            public IPaneStripElement this[int i] {
                get { return (IPaneStripElement)List[i]; }
            }

            /// <summary>
            /// Copies the elements of the collection to the specified <see cref="IPaneStripElement"/> array.
            /// </summary>
            /// <returns>An array of <see cref="IPaneStripElement"/> containing copies of the elements of the collection.</returns>
            public IPaneStripElement[] GetValues() {
                IPaneStripElement[] paneStripElements = new IPaneStripElement[List.Count];
                List.CopyTo(paneStripElements, 0);

                return paneStripElements;
            }

            public PaneModelCollection GetPanes() {
                return GetPanes(true);
            }

            /// <summary>
            /// The panes of the collection, and with recursive those of its nested strips too.
            /// </summary>
            public PaneModelCollection GetPanes(bool recursive) {
                PaneModelCollection panes = new PaneModelCollection();
                foreach (IPaneStripElement element in List) {
                    if (element is PaneModel) {
                        panes.Add((PaneModel)element);
                    } else if (recursive && element is PaneStripModel) {
                        foreach (PaneModel pane in ((PaneStripModel)element).Elements.GetPanes(true)) {
                            panes.Add(pane);
                        }
                    }
                }
                return panes;
            }

            #endregion


            #region Base Class Overrides

            /// <summary>
            /// Triggers the <see cref="PaneStripElementInserted"/>.
            /// </summary>
            /// <param name="index">The index at which value was inserted.</param>
            /// <param name="value">The new value.</param>
            protected override void OnInsertComplete(int index, object value) {
                base.OnInsertComplete(index, value);

				// Fire the custom event.
                if (PaneStripElementInserted != null)
                    PaneStripElementInserted(this, new PaneStripElementEventArgs((IPaneStripElement) value));
            }

            /// <summary>
            /// Triggers the <see cref="PaneStripElementRemoved"/> event.
            /// </summary>
            /// <param name="index">The index at which value was removed.</param>
            /// <param name="value">The value that was removed.</param>
            protected override void OnRemoveComplete(int index, object value) {
                base.OnRemoveComplete(index, value);

				// Fire the custom event.
                if (PaneStripElementRemoved != null)
                    PaneStripElementRemoved(this, new PaneStripElementEventArgs((IPaneStripElement)value));
            }

            /// <summary>
            /// Triggers the <see cref="PaneStripElementsCleared"/> event.
            /// </summary>
            protected override void OnClearComplete() {
                base.OnClearComplete();

				// Fire the custom event.
                if (PaneStripElementsCleared != null)
                    PaneStripElementsCleared(this, EventArgs.Empty);
            }

            /// <summary>
            /// Triggers the <see cref="PaneStripElementsClearing"/> event.
            /// </summary>
            protected override void OnClear() {
				// Fire the custom event.
                if (PaneStripElementsClearing != null)
                    PaneStripElementsClearing(this, EventArgs.Empty);

                // Clear the collection.
                base.OnClear();
            }

            #endregion
        }
        #endregion

        #region Fields
        private Orientation _Orientation;
        private float _SpringPercentage;
        private bool _Visible;
        private bool _AutoVisible;
        private PaneStripElementCollection _Elements;
        #endregion

        #region Events

        /// <summary>
        /// Occurs when the Visible property has changed.
        /// </summary>
        public event EventHandler VisibleChanged;

        /// <summary>
        /// Raised only when the new value differs from the current one.
        /// </summary>
        public event EventHandler SpringPercentageChanged;

        #endregion

        #region Constructors
        public PaneStripModel(Orientation orientation) {
            _Orientation = orientation;
            // Starts hidden; the AutoVisible assignment below recomputes this from the empty
            // element list.
            _Visible = false;
            _SpringPercentage = 0;
            _Elements = new PaneStripElementCollection();
            // Insertion, removal and clearing are subscribed so visibility is recomputed and the
            // element handlers are attached and detached.
            _Elements.PaneStripElementInserted += new PaneStripElementEventHandler(Elements_PaneStripElementInserted);
            _Elements.PaneStripElementRemoved += new PaneStripElementEventHandler(Elements_PaneStripElementRemoved);
            _Elements.PaneStripElementsClearing += new EventHandler(Elements_PaneStripElementsClearing);
            _Elements.PaneStripElementsCleared += new EventHandler(Elements_PaneStripElementsCleared);
            // Set last, after the collection exists, because it calls UpdateVisibleState which
            // enumerates Elements.
            AutoVisible = true;
        }
        #endregion

        #region Properties

        public PaneStripElementCollection Elements {
            get { return _Elements; }
        }

        public Orientation Orientation {
            get { return _Orientation; }
        }

        public float SpringPercentage {
            get { return _SpringPercentage; }
            set {
                if (_SpringPercentage != value) {
                    _SpringPercentage = value;
                    OnSpringPercentageChanged(EventArgs.Empty);
                }
            }
        }

        public bool Visible {
            get { return _Visible; }
            set {
                // VisibleChanged fires only on a real change, so repeated recalculations stay
                // quiet.
                if (_Visible != value) {
                    _Visible = value;
                    OnVisibleChanged(EventArgs.Empty);
                }
            }
        }

        public bool AutoVisible {
            get { return _AutoVisible; }
            set {
                // Turning AutoVisible on recalculates at once; turning it off keeps the current
                // Visible value.
                _AutoVisible = value;
                UpdateVisibleState();
            }
        }

        #endregion

        #region Methods

        #region Event Methods
        protected virtual void OnVisibleChanged(EventArgs e) {
            if (VisibleChanged != null)
                VisibleChanged(this, e);
        }

        protected virtual void OnSpringPercentageChanged(EventArgs e) {
            if (SpringPercentageChanged != null)
                SpringPercentageChanged(this, e);
        }

        #endregion

        #region Event Handlers

        private void Elements_PaneStripElementInserted(object sender, PaneStripElementEventArgs e) {
			e.PaneStripElement.VisibleChanged +=new EventHandler(Element_VisibleChanged);
            // Only PaneModel elements report window state, so other elements are judged by Visible
            // alone.
            if ( e.PaneStripElement is PaneModel )
                ((PaneModel) e.PaneStripElement).WindowStateChanged += new EventHandler(PaneModel_WindowStateChanged);

            UpdateVisibleState();
        }

        private void Elements_PaneStripElementRemoved(object sender, PaneStripElementEventArgs e) {
            DetachElement(e.PaneStripElement);
            UpdateVisibleState();
        }

        private void Elements_PaneStripElementsClearing(object sender, EventArgs e) {
            foreach (IPaneStripElement paneStripElement in Elements)
                DetachElement(paneStripElement);
        }

        private void Elements_PaneStripElementsCleared(object sender, EventArgs e) {
            UpdateVisibleState();
        }

        private void DetachElement(IPaneStripElement paneStripElement) {
            paneStripElement.VisibleChanged -= new EventHandler(Element_VisibleChanged);
            if ( paneStripElement is PaneModel )
                ((PaneModel) paneStripElement).WindowStateChanged -= new EventHandler(PaneModel_WindowStateChanged);
        }

        private void Element_VisibleChanged(object sender, EventArgs e) {
            UpdateVisibleState();
        }

        private void PaneModel_WindowStateChanged(object sender, EventArgs e) {
            UpdateVisibleState();
        }

        #endregion

        private void UpdateVisibleState() {
            if (AutoVisible) {
                bool visible = false;

                foreach (IPaneStripElement paneStripElement in Elements)
                    if (paneStripElement.Visible)
                        if (!(paneStripElement is PaneModel) || ((PaneModel) paneStripElement).WindowState != FormWindowState.Minimized) {
                            visible = true;
                            break;
                        }

                Visible = visible;
            }
        }
        #endregion
    }


}
