namespace Cytera.Mesa.Data
{
    /// <summary>
    /// Designates an object that can determine the identity of data.
    /// </summary>
    public interface IDataIdentifier
    {
        /// <summary>
        /// Returns an object that stands for the identity of the given data.
        /// </summary>
        object Identify(object data);
    }
}
