/*
 * Passes the window state before and after a change to event handlers; both values are fixed at
 * construction.
 */
using System;
using Cytera.Mesa.Gui.Controls;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls
{
    public class WindowStateChangedEventArgs : EventArgs
    {
        #region Fields

        private FormWindowState _OldWindowState;
        private FormWindowState _NewWindowState;

        #endregion Fields
        #region Constructors

        /// <summary>
        /// The two states are not compared, so equal values are accepted; going from Normal to
        /// Maximized gives OldWindowState Normal and NewWindowState Maximized.
        /// </summary>
        public WindowStateChangedEventArgs(FormWindowState oldWindowState, FormWindowState newWindowState)
        {
            _OldWindowState = oldWindowState;
            _NewWindowState = newWindowState;
        }

        #endregion Constructors
        #region Properties

        public FormWindowState OldWindowState
        {
            get
            {
                return _OldWindowState;
            }
        }

        public FormWindowState NewWindowState
        {
            get
            {
                return _NewWindowState;
            }
        }

        #endregion Properties
    }
}
