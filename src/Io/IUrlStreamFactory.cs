using System;
using System.IO;

namespace Cytera.Mesa.Io
{
    /// <summary>
    /// Interface for an objects that are capable of creating <see cref="Stream"/>.
    /// </summary>
    public interface IUrlStreamFactory
    {
        /// <summary>
        /// Returns an open stream for this url. It is the responsibility
        /// of the caller to close the returned stream.
        /// </summary>
        /// <param name="url">Url or path to open the stream for.</param>
        /// <returns>An open stream for the specified url.</returns>
        /// <exception cref="ProtocolException">Invalid url specified.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="url"/> </exception>
        Stream CreateStream( string url );
    }
}
