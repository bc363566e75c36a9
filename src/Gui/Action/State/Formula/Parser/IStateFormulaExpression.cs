using System;

namespace Cytera.Mesa.Gui.Action.State.Formula.Parser
{
    /// <summary>
    /// Interface for state formula expressions.
    /// </summary>
    public interface IStateFormulaExpression
    {
        /// <summary>
        /// Evaluates a series of facts against the formed state expression.
        /// </summary>
        /// <param name="facts">Facts to evaluate</param>
        /// <returns>True, if the facts satisfy the state formula expression; otherwise, false.</returns>
        bool Evaluate(int[] facts);
    }
}
