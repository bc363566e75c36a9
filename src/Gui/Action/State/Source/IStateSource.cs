using System;

namespace Cytera.Mesa.Gui.Action.State.Source
{
    /// <summary>
    /// Encapsulates a source of state facts.
    /// </summary>
    public interface IStateSource : IDisposeNotifier
    {
        /// <summary>
        /// Raised when facts change; handlers can call GetFacts for the current values.
        /// </summary>
        event StateFactsEventHandler StateFactsChanged;

        /// <summary>
        /// Gets the current action state facts.
        /// </summary>
        int[] GetFacts();
    }
}
