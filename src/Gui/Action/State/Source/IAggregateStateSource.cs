using System;

namespace Cytera.Mesa.Gui.Action.State.Source
{
    /// <summary>
    /// Encapsulates a shared source of state facts.
    /// </summary>
    public interface IAggregateStateSource : IStateSource
    {
        object Owner { get; set; }

        /// <summary>
        /// Sources added here contribute to the facts of this shared source.
        /// </summary>
        void AddSource(IStateSource source);
        void RemoveSource(IStateSource source);
    }
}
