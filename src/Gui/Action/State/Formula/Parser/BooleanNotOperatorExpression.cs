namespace Cytera.Mesa.Gui.Action.State.Formula.Parser
{
    #region BooleanNotOperatorExpression class
    // !a	the inverse of a
    public class BooleanNotOperatorExpression : IStateFormulaExpression
    {
        private IStateFormulaExpression _ExpressionToInvert;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="expressionToInvert">The expression to invert.</param>
        public BooleanNotOperatorExpression(IStateFormulaExpression expressionToInvert)
        {
            _ExpressionToInvert = expressionToInvert;
        }
        
        /// <summary>
        /// The expression to invert.
        /// </summary>
        public IStateFormulaExpression ExpressionToInvert
        {
            get { return _ExpressionToInvert; }
        }

        /// <summary>
        /// Evaluates the current operations, using the spcified set of flags 
        /// as the control.
        /// </summary>
        /// <param name="facts">The flags to use.</param>
        /// <returns>True if evaluation succeeds, false otherwise.</returns>
        public bool Evaluate(int[] facts)
        {
            // The result is computed fresh on each call; the inner expression is never cached.
            return !ExpressionToInvert.Evaluate(facts);
        }
        
        /// <summary>
        /// Returns a string representation of this object.
        /// </summary>
        /// <returns>A string representation of this object.</returns>
        public override string ToString()
        {
            // Builds text from the inner expression's ToString, so nested negations read as "not
            // not ...".
            return "not " + ExpressionToInvert;
        }
    }
    #endregion
}
