/*
 * Base for formula nodes with two operands: it holds the left and right subexpressions, and each
 * subclass supplies Evaluate to combine their results over the same facts array.
 */
using System;

namespace Cytera.Mesa.Gui.Action.State.Formula.Parser
{
	public abstract class BinaryOperatorExpression : IStateFormulaExpression
	{
		private IStateFormulaExpression _LeftExpression;
		private IStateFormulaExpression _RightExpression;

		public BinaryOperatorExpression()
		{}

		public BinaryOperatorExpression(IStateFormulaExpression left, IStateFormulaExpression right)
		{
			_LeftExpression = left;
			_RightExpression = right;
		}

		public IStateFormulaExpression LeftExpression
		{
			get
			{
				return _LeftExpression;
			}
		}

		public IStateFormulaExpression RightExpression
		{
			get
			{
				return _RightExpression;
			}
		}

		public abstract bool Evaluate(int[] facts);
	}
}
