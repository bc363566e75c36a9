using System.IO;

namespace Cytera.Mesa.Io
{
    /// <summary>
    /// Interface for an objects that are capable of creating <see cref="Stream"/>s
    /// for a given protocol.
    /// </summary>
    public interface IProtocolStreamFactory : IUrlStreamFactory
    {
        /// <summary>
        /// Returns the protocol string for this input stream factory.
        /// </summary>
        string Protocol { get; }
    }
}
