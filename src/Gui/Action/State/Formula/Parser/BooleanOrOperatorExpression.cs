/*
 * Logical-or formula node; the || skips the right operand when the left one is true.
 */
namespace Cytera.Mesa.Gui.Action.State.Formula.Parser
{
	public class BooleanOrOperatorExpression : BinaryOperatorExpression
	{
		public BooleanOrOperatorExpression() : base()
		{}

		public BooleanOrOperatorExpression(IStateFormulaExpression left, IStateFormulaExpression right) : base(left, right)
		{}

		public override bool Evaluate(int[] facts)
		{
			return LeftExpression.Evaluate(facts) || RightExpression.Evaluate(facts);
		}

		public override string ToString()
		{
			// Parenthesizes every pair, so a nested tree prints as (X or (Y and Z)), where X, Y
			// and Z are the operands' own text.
			return "(" + LeftExpression + " or " + RightExpression + ")";
		}
	}
}
