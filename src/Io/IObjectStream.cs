namespace Cytera.Mesa.Io
{
	/// <summary>
	/// Interface for ObjectStreams.
	/// Implementations are expected to be forward-only streams.
	/// </summary>
	public interface IObjectStream : IDisposeNotifier
	{
        /// <summary>
        /// Returns the number of items in a stream, if the stream provides this information.
        /// </summary>
		int? Count { get; }

        /// <summary>
        /// Reads the next object in the stream.
        /// </summary>
        /// <returns>The read object.</returns>
        /// <exception cref="Cytera.Mesa.Exceptions.EndOfStreamException">If no more objects exist in the stream.</exception>
		object ReadObject();

        /// <summary>
        /// Returns true if there is no more objects to retrieve.
        /// </summary>
        bool IsEnd();
	}
}
