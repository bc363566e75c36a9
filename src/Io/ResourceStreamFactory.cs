using System.IO;

namespace Cytera.Mesa.Io {
    /// <summary>
    /// Used to create resource streams with unique, exported URLs.
    /// </summary>
    public class ResourceStreamFactory : IProtocolStreamFactory {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of ResourceStreamFactory with defaults.
        /// </summary>
        public ResourceStreamFactory() {
        }
        #endregion
        #region Properties
        /// <summary>
        /// Gets the unique string which indicates that an URL is intended to be used with this factory.
        /// </summary>
        public string Protocol {
            // This fixed string is the key that marks a URL as belonging to this factory.
            get { return "resource"; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns a new resource stream for the specified URL.
        /// </summary>
        /// <param name="url">URL for which a stream is requested.</param>
        /// <returns>An instance of an object derived from System.IO.Stream.</returns>
        public Stream CreateStream(string url) {
            // Each call returns a new stream, which the caller owns and must dispose.
            return new ResourceStream(url);
        }
        #endregion
    }
}
