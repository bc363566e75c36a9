using System;

namespace Cytera.Mesa.Data.Model
{
    /// <summary>
    /// Provides notification of attempts to change system data values and
    /// allows consumers to finalize such changes.
    /// </summary>
    /// <remarks>
    /// The data update can be finalized programmatically with <see cref="CommitChanges"/>, which
    /// raises the <see cref="DataChanged"/> event.
    ///
    /// The deletion of the updatable data is accomplished with the call to <see cref="Delete"/>.  It is
    /// also performed when the last <see cref="DataChanged"/> handler is removed, and registration
    /// is accomplished with the <see cref="DataDeleted"/> event.
    /// </remarks>
    public sealed class DataModel
    {
        private object _OldData;
        private object _Data;

        private Type _DataType;

        private bool _IsDeleting;

        private DataChangedEventHandler _DataChangedEventHandler;
        private EventHandler _DataDeletedEventHandler;

        /// <summary>
        /// Old and current data start equal, so a commit before any change reports the same value
        /// twice.
        /// </summary>
        public DataModel(object data, Type dataType)
        {
            _OldData = data;
            _Data = data;

            _DataType = dataType;
        }

        public object Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        /// <summary>
        /// Gets the type of the data.
        /// </summary>
        public Type DataType
        {
            get { return _DataType; }
        }

        public event DataChangedEventHandler DataChanged
        {
            add
            {
                // Removing before adding keeps each handler registered at most once, even if it is
                // added repeatedly.
                _DataChangedEventHandler -= value;
                _DataChangedEventHandler += value;
            }
            remove
            {
                // Removing the last handler deletes the model, and so does a removal when no
                // handler is registered.
                _DataChangedEventHandler -= value;

                if (_DataChangedEventHandler == null)
                {
                    Delete();
                    return;
                }

                Delegate[] dListeners = _DataChangedEventHandler.GetInvocationList();
                if (dListeners == null || dListeners.Length == 0)
                    Delete();
            }
        }

        /// <summary>
        /// Raised when the data is deleted.
        /// </summary>
        public event EventHandler DataDeleted
        {
            // These accessors lock on the instance. The DataChanged accessors do not.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { _DataDeletedEventHandler += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { _DataDeletedEventHandler -= value; }
        }

        /// <summary>
        /// Applies the data change and raises the
        /// <see cref="Cytera.Mesa.Data.Model.DataModel.DataChanged"/> event.
        /// </summary>
        public void CommitChanges()
        {
            // Handlers see the value from before this commit. OldData only advances after they
            // return.
            if (_DataChangedEventHandler != null)
                _DataChangedEventHandler(this, new DataChangedEventArgs(_OldData, _Data));

            _OldData = _Data;
        }

        /// <summary>
        /// Deletes the data.
        /// </summary>
        public void Delete()
        {
            // The flag is never reset, so Delete runs once per model; every later or reentrant
            // call returns here.
            if (_IsDeleting)
                return;

            _IsDeleting = true;

            if (_DataDeletedEventHandler != null)
            {
                _DataDeletedEventHandler(this, EventArgs.Empty);

                // A handler may have unsubscribed itself during the event, so the field is checked
                // again before clearing.
                if (_DataDeletedEventHandler != null)
                {
                    Delegate[] dListeners = _DataDeletedEventHandler.GetInvocationList();
                    foreach (Delegate dListener in dListeners)
                    {
                        EventHandler dListenerTyped = (EventHandler)dListener;
                        _DataDeletedEventHandler -= dListenerTyped;
                    }
                }
            }

            if (_DataChangedEventHandler != null)
            {
                // Clears the field directly instead of going through the event remove accessor,
                // which would call Delete again.
                Delegate[] dListeners = _DataChangedEventHandler.GetInvocationList();
                foreach (Delegate dListener in dListeners)
                {
                    DataChangedEventHandler dListenerTyped = (DataChangedEventHandler)dListener;
                    _DataChangedEventHandler -= dListenerTyped;
                }
            }
        }
    }
}
