namespace Cytera.Mesa.Data.Types
{
    /// <summary>
    /// Represents a range of values with a start and an end.
    /// </summary>
    public interface IRange<T>
    {
        /// <summary>
        /// Start and End are read-only; inclusiveness of End is left to implementers.
        /// </summary>
        T Start { get; }

        T End { get; }
    }
}
