using System;

namespace Cytera.Mesa
{
    /// <summary>
    /// Designates an object which implements the dispose service pattern
    /// and provides a notification when that object has been disposed.
    /// </summary>
    public interface IDisposeNotifier : IDisposable
    {
        /// <summary>
        /// Gets a value which indicates if an object has executed its 
        /// dispose service.
        /// </summary>
        bool IsDisposed
        {
            // Meant to match the Disposed event: it becomes true when the dispose service has run.
            get;
        }

        /// <summary>
        /// Raised when an object has executed its dispose service.
        /// </summary>
        event EventHandler Disposed;
    }
}
