using System;
using System.Drawing;

namespace Cytera.Mesa.Gui.Action
{
    /// <summary>
    /// A wrapper around a command and its target.  It's usually best to construct and cache an instance
    /// of this class for every Command/Target pair that occurs in the course of your application.
    /// See the ActionFactory class for a builder class.
    /// 
    /// I've chosen not to put Actions directly in the Datafy object hierarchy, because these may frequently be
    /// constructed on the fly unlike Commands, which are static.
    /// </summary>
    public class Action : IDisplayObject
    {
        private Command _Command;
        private IDisplayObject _Data;
        private string _DisplayName;
        private string _DisplayNameWithAccessKey;
        private bool _Checkable;
        private bool _DefaultEnabled;
        private string _ShortDescription;
        private string _LongDescription;
        private Image _SmallIcon;
        private Image _LargeIcon;
        private KeyChord[] _ShortcutKeyChords;

        public Action(
            Command command, IDisplayObject data,
            bool checkable, bool defaultEnabled,
            string shortDescription, string longDescription,
            Image smallIcon, Image largeIcon,
            KeyChord[] shortcutKeyChords)
        {
            _Command = command;
            _Data = data;
            _ShortDescription = shortDescription;
            _LongDescription = longDescription;
            _SmallIcon = smallIcon;
            _LargeIcon = largeIcon;
            _Checkable = checkable;
            _DefaultEnabled = defaultEnabled;
            _ShortcutKeyChords = shortcutKeyChords;
        }

        public Command Command
        {
            get { return _Command; }
        }

        public IDisplayObject Data
        {
            get { return _Data; }
        }

        /// <summary>
        /// Returns the string that should be used to display this Action's command in a
        /// GUI.  As in menus and such.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (_DisplayName == null)
                {
                    // Computed once on first read and cached; with no prefix nothing is stripped,
                    // so this is the full command-plus-data text with '&' markers removed.
                    _DisplayName = GetControlText(null);
                }
                return _DisplayName;
            }
        }

        /// <summary>
        /// Gets the display name with an indication of any accelerator keys.
        /// </summary>
        public string DisplayNameWithAccessKey
        {
            get
            {
                if (_DisplayNameWithAccessKey == null)
                {
                    // Cached on first read, so later changes to the command's or data's names are
                    // not picked up by this Action.
                    _DisplayNameWithAccessKey = GetControlTextWithAccessKey(null);
                }
                return _DisplayNameWithAccessKey;
            }
        }

        /// <summary>
        /// Returns some text that can be used as a tooltip or as an
        /// accessibility description by assistive technology.
        /// </summary>
        public string ShortDescription
        {
            get
            {
                // An empty string counts as unset, so a blank description passed to the
                // constructor falls back to the command's, then to DisplayName.
                if (string.IsNullOrEmpty(_ShortDescription))
                {
                    _ShortDescription = Command.ShortDescription;

                    if (string.IsNullOrEmpty(_ShortDescription))
                    {
                        _ShortDescription = DisplayName;
                    }
                }
                return _ShortDescription;
            }
        }

        /// <summary>
        /// Returns some text that can be used as a second-level tooltip or as a more
        /// desctiption accessibility description by assistive technology.  If not
        /// implemented in the command, this will return ShortDescription.
        /// </summary>
        public string LongDescription
        {
            get
            {
                // Falls back to the command's long description, then to ShortDescription, which
                // may itself end at DisplayName.
                if (string.IsNullOrEmpty(_LongDescription))
                {
                    _LongDescription = Command.LongDescription;

                    if (string.IsNullOrEmpty(_LongDescription))
                    {
                        _LongDescription = ShortDescription;
                    }
                }
                return _LongDescription;
            }
        }

        /// <summary>
        /// Returns a 16 by 16 icon to represent the command.  Should be GIF or PNG format.
        /// Null if the command has no associated icon.
        /// </summary>
        public Image SmallIcon
        {
            get
            {
                // A null result is not cached, so an Action with no icon at all recomputes this on
                // every read.
                if (_SmallIcon == null)
                {
                    Image commandIcon = Command.SmallIcon;
                    Image dataIcon = null;
                    Image icon = commandIcon;

                    // The data's own icon wins over the command icon; the command's overlay is
                    // drawn on top of it only when both exist.
                    if (Data != null)
                    {
                        dataIcon = Data.SmallIcon;
                        if (dataIcon != null)
                        {
                            icon = dataIcon;
                            Image overlayIcon = Command.SmallOverlayIcon;
                            if (overlayIcon != null)
                            {
                                // Builds a fresh Bitmap that is cached in _SmallIcon and owned by
                                // this Action.
                                icon = CreateCompositeImage(dataIcon, overlayIcon);
                            }
                        }
                    }
                    _SmallIcon = icon;
                }
                return _SmallIcon;
            }
        }

        /// <summary>
        /// Returns a 32 by 32 icon to represent the command.  Should be GIF or PNG format.
        /// Null if the command has no associated icon.
        /// </summary>
        public Image LargeIcon
        {
            get
            {
                // Same precedence as SmallIcon, using the large icons and the large overlay.
                if (_LargeIcon == null)
                {
                    Image commandIcon = Command.LargeIcon;
                    Image dataIcon = null;
                    Image icon = commandIcon;

                    if (Data != null)
                    {
                        dataIcon = Data.LargeIcon;
                        if (dataIcon != null)
                        {
                            icon = dataIcon;
                            Image overlayIcon = Command.LargeOverlayIcon;
                            if (overlayIcon != null)
                            {
                                icon = CreateCompositeImage(dataIcon, overlayIcon);
                            }
                        }
                    }
                    _LargeIcon = icon;
                }
                return _LargeIcon;
            }
        }

        /// <summary>
        /// Gets whether the text should be shown on a control.
        /// </summary>
        public bool ShowControlText
        {
            get
            {
                bool commandValue = Command.ShowControlText;
                bool dataValue = false;

                if (Data != null)
                {
                    dataValue = Data.ShowControlText;
                }

                // Text is shown if either the command or the data asks for it.
                return commandValue || dataValue;
            }
        }

        /// <summary>
        /// Gets an array of key chords that this action could fire on.
        /// </summary>
        public KeyChord[] ShortcutKeyChords
        {
            get { return _ShortcutKeyChords; }
        }

        /// <summary>
        /// Gets the shortcut key chord to be presented to the user.
        /// </summary>
        public KeyChord PrimaryShortcutKeyChord
        {
            get
            {
                // The first chord is the one shown to the user; the rest are accepted as
                // alternates only.
                if (ShortcutKeyChords != null &&
                    ShortcutKeyChords.Length > 0)
                {
                    return ShortcutKeyChords[0];
                }
                return null;
            }
        }

        /// <summary>
        /// Whether the controller under which this Action is created
        /// wants it to be shown as checked or unchecked in menus, toolbars,
        /// and other GUI displays of commands.
        /// </summary>
        public bool Checkable
        {
            get { return _Checkable; }
        }

        /// <summary>
        /// Whether the controller under which this Action is created
        /// wants it to be enabled or disabled in menus, toolbars,
        /// and other GUI displays of commands.
        /// </summary>
        public bool DefaultEnabled
        {
            get { return _DefaultEnabled; }
        }

        /// <summary>
        /// Returns a string that can be used as the text of a user control like
        /// a button or menu item.  DisplayName is processed for access key information
        /// and then the Data's (if any) distinguishing characteristic string is appended.
        /// </summary>
        /// <param name="prefix">A prefix that should be stripped out of the result if it appears.</param>
        /// <returns>A string that can be used as control text.</returns>
        public string GetControlText(string prefix)
        {
            // Dropping every '&' removes access key markers, so a literal ampersand in a name is
            // removed too.
            return GetControlTextWithAccessKey(prefix).Replace("&", "");
        }

        /// <summary>
        /// Returns a string that can be used as the text of a user control like
        /// a button or menu item.  DisplayName is processed for access key information
        /// and then the Data's (if any) distinguishing characteristic string is appended.
        /// </summary>
        /// <param name="prefix">A prefix that should be stripped out of the result if it appears.</param>
        /// <returns>A string that can be used as control text.</returns>
        public string GetControlTextWithAccessKey(string prefix)
        {
            string commandName = Command.DisplayNameWithAccessKey;
            string dataName = null;
            if (Data != null)
            {
                dataName = Data.DisplayNameWithAccessKey;
            }

            // When both names are null the result is the empty string, never null.
            string controlText = "";
            if (commandName != null && dataName != null)
            {
                controlText = commandName + " " + dataName;
            }
            else if (commandName != null)
            {
                controlText = commandName;
            }
            else if (dataName != null)
            {
                controlText = dataName;
            }

            // Example: prefix "Open" turns "Open File" into "File", trimming the leading
            // whitespace left behind.
            if (prefix != null && controlText.StartsWith(prefix))
            {
                // TrimStart(null) trims all leading whitespace characters.
                controlText = controlText.Substring(prefix.Length).TrimStart(null);
            }

            return controlText;
        }

        public override bool Equals(object obj)
        {
            // Reference equality short-circuits; two different instances are equal when their
            // commands are equal and their data are equal or both null.
            if (base.Equals(obj))
            {
                return true;
            }
            if (!(obj is Action))
            {
                return false;
            }
            Action other = obj as Action;
            bool commandsEqual = this.Command.Equals(other.Command);
            bool dataEqual = false;
            if (commandsEqual)
            {
                IDisplayObject thisData = this.Data;
                IDisplayObject otherData = other.Data;
                dataEqual = (thisData == null && otherData == null);
                if (!dataEqual && thisData != null && otherData != null)
                {
                    dataEqual = thisData.Equals(otherData);
                }
            }
            return commandsEqual && dataEqual;
        }

        public override int GetHashCode()
        {
            // Kept consistent with Equals: hashes only Command and Data, so the cached names and
            // icons don't affect hashing.
            int hashCode = this.Command.GetHashCode();
            if (this.Data != null)
            {
                return hashCode ^ this.Data.GetHashCode();
            }
            return hashCode;
        }

        public override string ToString()
        {
            return base.ToString() + " (" + DisplayName + ")";
        }

        /// <summary>
        /// This sucks.  Because VS2005 doesn't have a drawing surface on which to paint the command
        /// overlay icon, we need to composite it with the data icons.  Ugly and will require scaling logic.
        /// </summary>
        protected Image CreateCompositeImage(Image baseImage, Image overlayImage)
        {
            // Copying the base image keeps the cached data icon unchanged; the overlay is drawn
            // unscaled at the top-left corner.
            Image compositeIcon = new Bitmap(baseImage);
            Graphics g = Graphics.FromImage(compositeIcon);
            g.DrawImage(overlayImage, 0, 0, overlayImage.Width, overlayImage.Height);
            g.Dispose();
            return compositeIcon;
        }
    }
}
