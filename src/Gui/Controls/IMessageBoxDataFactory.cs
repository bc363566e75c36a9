namespace Cytera.Mesa.Gui.Controls
{
    /// <summary>
    /// Creates message box data by name.
    /// </summary>
    public interface IMessageBoxDataFactory
    {
        /// <summary>
        /// Creates message box data for the given name; unknown names are left to implementers.
        /// </summary>
        MessageBoxData Create(string name);
    }
}
