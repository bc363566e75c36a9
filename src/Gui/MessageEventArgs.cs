using System;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui
{
    /// <summary>
    /// Dump all message handling info here.  Good stuff!
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        private Message _Message;
        private bool _Filter;

        /// <summary>
        /// The message struct is copied, so later changes to the caller's message are not seen
        /// here.
        /// </summary>
        public MessageEventArgs(ref Message message)
        {
            _Message = message;
        }

        public Message Message
        {
            get { return _Message; }
        }

        /// <summary>
        /// Set by a handler to ask that the message be filtered out.
        /// </summary>
        public bool Filter
        {
            get { return _Filter; }
            set { _Filter = value; }
        }
    }

    /// <summary>
    /// Dump all message handling info here.  Good stuff!
    /// </summary>
    public class KeyMessageEventArgs : MessageEventArgs
    {
        private Keys _Keys;

        public KeyMessageEventArgs(ref Message message, Keys keys) :
            base(ref message)
        {
            _Keys = keys;
        }

        public Keys Keys
        {
            get { return _Keys; }
        }
    }
}
