/*
 * Holds the state formula for one property of an action. The source text is parsed once into an
 * expression tree, which Evaluate runs against an array of facts and ToString prints.
 */
using System;
using Cytera.Mesa.Gui.Action.State.Formula.Parser;

namespace Cytera.Mesa.Gui.Action.State.Formula
{
	public class ActionStateFormula
	{
		private Action _Action;
		private ActionStateProperty _ActionStateProperty;
		private string _SourceString;
		private IStateFormulaExpression _RootExpression;

		public ActionStateFormula(Action action, ActionStateProperty actionStateProperty, string sourceString)
		{
			_Action = action;
			_ActionStateProperty = actionStateProperty;
			_SourceString = sourceString;
			ActionStateFormulaParser parser = new ActionStateFormulaParser();
			// Parsing happens here, once, so Evaluate works only on the tree and never on the
			// text.
			_RootExpression = parser.Parse(sourceString);
		}

		public Action Action
		{
			get
			{
				return _Action;
			}
		}

		public ActionStateProperty ActionStateProperty
		{
			get
			{
				return _ActionStateProperty;
			}
		}

		public string SourceString
		{
			get
			{
				return _SourceString;
			}
		}

		public bool Evaluate(int[] facts)
		{
			return _RootExpression.Evaluate(facts);
		}

		public override string ToString()
		{
			// Prints the parsed tree, whose form can differ from SourceString, for example in the
			// extra parentheses added by binary nodes.
			return _RootExpression.ToString();
		}
	}
}
