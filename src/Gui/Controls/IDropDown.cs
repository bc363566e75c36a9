/*
 * Describes content shown in a drop-down beneath an owner control, with show and hide methods that
 * report a boolean result, and events around visibility, sizing and key presses.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls
{
    /// <summary>
    /// Designates an object that shows content in a drop-down below an owner control.
    /// </summary>
    public interface IDropDown
    {
        Control OwnerControl
        {
            get;
        }

        Control Content
        {
            get;
            set;
        }

        HorizontalAlignment Alignment
        {
            get;
            set;
        }

        bool Visible
        {
            get;
        }

        /// <summary>
        /// The before events use CancelEventHandler, so a handler can set Cancel on the arguments.
        /// </summary>
        event CancelEventHandler BeforeShowDropDown;
        event EventHandler AfterShowDropDown;
        event CancelEventHandler BeforeHideDropDown;
        event EventHandler AfterHideDropDown;
        event EventHandler EscapeKeyDown;
        event EventHandler EnterKeyDown;
        event EventHandler TabKeyDown;
        event EventHandler VisibleChanged;
        event SizeEventHandler ContentPreferredSizeCallback;

        bool ShowDropDown(Control ownerControl);

        bool HideDropDown();

        /// <summary>
        /// UpdateSize and UpdateLocation take the owner control explicitly rather than reading
        /// OwnerControl.
        /// </summary>
        void UpdateSize(Control ownerControl);

        void UpdateLocation(Control ownerControl);

        bool IsVisibleOwner(Control control);
    }
}
