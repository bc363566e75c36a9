/*
 * A data reference that also caches display text and an image for its data. Both are fetched from
 * a strategy object each time Data changes, and IsCutChanged is raised when the cut flag flips.
 */
using System;
using System.Drawing;

namespace Cytera.Mesa.Gui.DataReference
{
    public class DataDisplayItem : DataReference, IDataDisplayItem
    {
        #region Fields

        private String _Text;
        private Image _Image;
        private bool _IsCut;
        private IDataDisplayStrategy _DataDisplayStrategy;
        public event EventHandler IsCutChanged;

        #endregion Fields
        #region Constructors

        /// <summary>
        /// Passing null to the base keeps its Data setter silent, because a null-to-null assignment
        /// raises no change, so RefreshDisplay cannot run before the strategy is stored. The
        /// strategy is assigned before Data for the same reason. If data is null, Text and Image
        /// stay null.
        /// </summary>
        public DataDisplayItem(object data, IDataDisplayStrategy dataDisplayStrategy) : base(null)
        {
            this._DataDisplayStrategy = dataDisplayStrategy;
            Data = data;
        }

        #endregion Constructors
        #region Properties

        public IDataDisplayStrategy DataDisplayStrategy
        {
            get
            {
                return _DataDisplayStrategy;
            }
        }

        public String Text
        {
            get
            {
                return _Text;
            }
        }

        public Image Image
        {
            get
            {
                return _Image;
            }
        }

        public bool IsCut
        {
            get
            {
                return _IsCut;
            }
            set
            {
                // Assigning the current value again raises no event.
                if (_IsCut != value)
                {
                    _IsCut = value;
                    OnIsCutChanged(EventArgs.Empty);
                }
            }
        }

        #endregion Properties
        #region Methods

        public override string ToString()
        {
            return GetType().Name + ": {" + this.Text + "}";
        }

        /**
         * Refreshes the Text and Image properties by fetching them from the DataDisplayStrategy.
         */
        public virtual void RefreshDisplay()
        {
            this._Text = DataDisplayStrategy.GetText(this);
            this._Image = DataDisplayStrategy.GetImage(this);
        }

        /**
         * Called whenever the Data property is changed.
         */
        protected override void OnDataChanged(DataChangedEventArgs e)
        {
            // Text and Image are updated before DataChanged handlers run, so the handlers see the
            // new display values.
            RefreshDisplay();
            base.OnDataChanged(e);
        }

        protected virtual void OnIsCutChanged(EventArgs e)
        {
            if (IsCutChanged != null)
            {
                IsCutChanged(this, e);
            }
        }

        #endregion Methods
    }
}
