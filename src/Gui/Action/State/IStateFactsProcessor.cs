using System;

namespace Cytera.Mesa.Gui.Action.State
{
    /// <summary>
    /// Encapsulates the management of <see cref="Source.IStateSource"/>s.
    /// </summary>
    public interface IStateFactsProcessor
    {
        /// <summary>
        /// Processes the <see cref="Source.IStateSource"/>s, synchronizing all the facts,
        /// and raising the appropriate event if the state facts are different from the
        /// previous state facts.
        /// <seealso cref="Cytera.Mesa.Gui.Action.State.StateFactsEventHandler"/>
        /// </summary>
        void ProcessStateFacts();

        /// <summary>
        /// Processes the facts from a specific <see cref="Source.IStateSource"/>.
        /// </summary>
        /// <param name="stateSource">The state source to process.</param>
        void ProcessStateFacts(Source.IStateSource stateSource);

        /// <summary>
        /// Registers an <see cref="Source.IStateSource"/>.
        /// </summary>
        /// <param name="stateSource">The state source to register.</param>
        /// <param name="stateFormulas">The state formulas.</param>
        void RegisterStateSource(Source.IStateSource stateSource, Formula.ActionStateFormula[] stateFormulas);

        /// <summary>
        /// Removes a previously registered <see cref="Source.IStateSource"/>.
        /// </summary>
        /// <param name="stateSource">The state source to remove.</param>
        void UnregisterStateSource(Source.IStateSource stateSource);

        /// <summary>
        /// Gets the state formulas used in the dependency tree based on the state source.
        /// </summary>
        /// <param name="stateSource">The state source.</param>
        /// <returns>The state formulas.</returns>
        Formula.ActionStateFormula[] GetStateFormulas(Source.IStateSource stateSource);

        /// <summary>
        /// Gets the owner of the state.
        /// </summary>
        object Owner
        {
            get;
            // Settable as well as readable, so the owner can be assigned after the processor is
            // created.
            set;
        }

        /// <summary>
        /// Gets the state source for the active state facts.
        /// </summary>
        Source.IStateSource ActiveStateSource
        {
            // Only a getter is exposed; which registered source is active is decided by the
            // implementation.
            get;
        }
    }
}
