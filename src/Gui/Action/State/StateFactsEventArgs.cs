using System;

namespace Cytera.Mesa.Gui.Action.State
{
	/// <summary>
	/// Event arguments for the StateFactsChanged event
	/// </summary>
	public class StateFactsEventArgs: EventArgs
	{
        /// <summary>
        /// Stores the caller's array itself, so later changes to that array show through Facts.
        /// </summary>
        private int[] _Facts;
		
		/// <summary>
		/// Initializes a new StateFactsEventArgs instance
		/// </summary>
		/// <param name="facts">The facts to set.</param>
        public StateFactsEventArgs(int[] facts)
		{
			_Facts = facts;
		}

        /// <summary>
        /// Gets the facts.
        /// </summary>
        public int[] Facts
		{
			get { return _Facts; }
		}
	}
}
