using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls
{
    /// <summary>
    /// Creates forms by name.
    /// </summary>
    public interface IFormFactory
    {
        /// <summary>
        /// Creates a form for the given name; what happens for an unknown name is left to
        /// implementers.
        /// </summary>
        Form Create(string name);
    }
}
