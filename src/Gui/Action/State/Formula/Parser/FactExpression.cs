/*
 * Matches one integer fact: Evaluate returns true when any entry of the facts array equals Fact,
 * and false otherwise, including for an empty array.
 */
namespace Cytera.Mesa.Gui.Action.State.Formula.Parser
{
	public class FactExpression : IStateFormulaExpression
	{
		private int _Fact;

		public FactExpression()
		{ }

		public FactExpression(int fact)
		{
			_Fact = fact;
		}

		public int Fact
		{
			get
			{
				return _Fact;
			}
		}

		public bool Evaluate(int[] facts)
		{
			foreach (int currentFact in facts)
			{
				if (currentFact == Fact)
				{
					return true;
				}
			}
			return false;
		}

		public override string ToString()
		{
			return Fact.ToString();
		}
	}
}
