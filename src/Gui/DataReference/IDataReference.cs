using System.Windows.Forms;

namespace Cytera.Mesa.Gui.DataReference
{
    /// <summary>
    /// Provides a common mechanism for referencing data.
    /// </summary>
    /// <remarks>
    /// Ideally the reference to the data would unchanging, but
    /// the value of the reference can be changed via the <see cref="Data"/> property.
    /// </remarks>
    public interface IDataReference : IDisposeNotifier
    {
        /// <summary>
        /// Gets/Sets the data behind the reference.
        /// </summary>
        object Data
        {
            get;
            // Setting Data changes what the reference points to; DataChanged lets holders follow
            // the change.
            set;
        }

        event DataChangedEventHandler DataChanged;
    }
}
