/*
 * Logical-and formula node; the && skips the right operand when the left one is false.
 */
namespace Cytera.Mesa.Gui.Action.State.Formula.Parser
{
	public class BooleanAndOperatorExpression : BinaryOperatorExpression
	{
		public BooleanAndOperatorExpression() : base()
		{}

		public BooleanAndOperatorExpression(IStateFormulaExpression left, IStateFormulaExpression right) : base(left, right)
		{}

		public override bool Evaluate(int[] facts)
		{
			return LeftExpression.Evaluate(facts) && RightExpression.Evaluate(facts);
		}

		public override string ToString()
		{
			// Parenthesizes every pair, so a nested tree prints as (X and (Y or Z)), where X, Y
			// and Z are the operands' own text.
			return "(" + LeftExpression + " and " + RightExpression + ")";
		}
	}
}
