using System;
using System.Windows.Forms;
using Cytera.Mesa.Gui.Util;

namespace Cytera.Mesa.Gui
{
    #region FocusChangeNotifier

    /// <summary>
    /// Class that provides focus change notification events, by checking
    /// the focused control whenever the application becomes idle.
    /// </summary>
    public sealed class FocusChangeNotifier
    {
        #region Members

        /// <summary>
        /// Our singleton instance.
        /// </summary>
        private static FocusChangeNotifier _Instance;

        /// <summary>
        /// The control that has focus now
        /// </summary>
        private Control _FocusedControl;
        #endregion

        #region Properties
        /// <summary>
        /// Lazy creation without locking, and it hooks Application.Idle at once; meant for the UI
        /// thread only.
        /// </summary>
        public static FocusChangeNotifier Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new FocusChangeNotifier();
                    _Instance.Install();
                }

                return _Instance;
            }
        }

        public Control FocusedControl
        {
            get { return _FocusedControl; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of <see cref="FocusChangeNotifier"/>.
        /// </summary>
        private FocusChangeNotifier()
        {
        }
        #endregion

        #region Public events

        /// <summary>
        /// Fires when the focused control has changed.
        /// </summary>
        public event EventHandler FocusChanged;

        #endregion

        #region Public methods

        /// <summary>
        /// Install the focus change notifier.  Called automatically when
        /// the singleton instance is created.
        /// </summary>
        private void Install()
        {
            // Uninstall first.
            this.Uninstall();

            // Removing the handler first keeps the handler from being attached twice.
            Application.Idle += Application_Idle;
        }

        /// <summary>
        /// Uninstall the focus change notifier.
        /// </summary>
        private void Uninstall()
        {
            _FocusedControl = null;
            Application.Idle -= Application_Idle;
        }
        #endregion

        #region Private Methods
        private void OnFocusChanged(EventArgs e)
        {
            if (FocusChanged != null)
            {
                FocusChanged(this, e);
            }
        }


        /// <summary>
        /// Focus is sampled only when the message loop goes idle. Changes that happen and reverse
        /// between idle points are never reported, and a change to null focus is reported.
        /// </summary>
        void Application_Idle(object sender, EventArgs e)
        {
            Control focusedControl = ControlUtils.GetFocusedControl();
            if (_FocusedControl != focusedControl)
            {
                _FocusedControl = focusedControl;
                OnFocusChanged(EventArgs.Empty);
            }
        }
        #endregion
    }

    #endregion
}
