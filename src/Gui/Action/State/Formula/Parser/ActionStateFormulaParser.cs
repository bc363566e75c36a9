/*
 * Turns a textual state formula of integer fact ids, "and", "or", "not" and parentheses into a
 * tree of formula expressions. Tokenize splits the source into typed tokens. Parse then walks them
 * with an operand stack of expressions and an operator stack of tokens, and the helper methods
 * reduce those stacks. A pending "not" is applied as soon as an operand or closed group appears,
 * while "and" and "or" wait until a ")" or the end of input. Malformed input raises
 * FormatException carrying the source string.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Text.RegularExpressions;

namespace Cytera.Mesa.Gui.Action.State.Formula.Parser {
  public class ActionStateFormulaParser {
    //--=== INTERNAL NESTED CLASSES ===--
    private class Token {
      //--- Fields ---
      private object _Value;
      private TokenType _TokenType;

      //--- Properties ---
      public object Value {
        get {
          return _Value;
        }
        set {
          _Value = value;
        }
      }

      public TokenType TokenType {
        get {
          return _TokenType;
        }
        set {
          _TokenType = value;
        }
      }

      public override string ToString() {
        return GetType().Name + ": " + Value + " (" + TokenType + ")";
      }
    }

    private enum TokenType {
      OpenParen,
      CloseParen,
      Fact,
      And,
      Or,
      Not,
      Unknown
    }


    //--=== PUBLIC METHODS ===--
    public IStateFormulaExpression Parse(string sourceString) {
      IList tokenList = Tokenize(sourceString);

      // Operands are the expressions built so far; operators are the raw "(", "and", "or" and
      // "not" tokens still waiting for their operands.
      Stack operandStack = new Stack();
      Stack operatorStack = new Stack();

      int tokenIndex = 0;
      while (tokenIndex < tokenList.Count) {
        Token token = (Token)tokenList[tokenIndex];

        // Stays true unless a ")" reduced an operator without reaching its "("; the same ")" is
        // then handled again on the next pass, reducing one operator per pass until the matching
        // "(" is on top.
        bool loopIndex = true;
        // Tokens of type Unknown match no case, so they add nothing to either stack and are passed
        // over.
        switch (token.TokenType) {
          case TokenType.OpenParen:
            operatorStack.Push(token);
            break;

          case TokenType.CloseParen:
            // A ")" with nothing pending, as in "1)", has no group to close.
            if (operatorStack.Count == 0) {
              throw new FormatException(sourceString);
            }
            Token lastToken = (Token)operatorStack.Peek();
            if (lastToken.TokenType == TokenType.OpenParen) {
              operatorStack.Pop();
              // A "not" before the "(" applies to the closed group.
              ProcessNotOperator(operandStack, operatorStack);
            } else {
              if (!ProcessNotOperator(operandStack, operatorStack)) {
                ProcessBinaryOperator(operandStack, operatorStack, sourceString);
              }
              loopIndex = false;
            }
            break;

          case TokenType.Fact:
            int factId = (int)token.Value;
            FactExpression factExpression = new FactExpression(factId);
            // A fact directly after "not" is wrapped at once, so "not 1" pushes Not(1) rather than
            // 1.
            PushOperand(operandStack, operatorStack, factExpression);
            break;

          case TokenType.And:
          case TokenType.Or:
            // No precedence check is made here; binary operators are reduced later, top of stack
            // first. For "1 and 2 or 3" the end loop builds Or(2, 3) first and then And(1, Or(2,
            // 3)).
            operatorStack.Push(token);
            break;

          case TokenType.Not:
            operatorStack.Push(token);
            break;
        }

        if (loopIndex) {
          tokenIndex++;
        }
      }

      // Reduces whatever is left: each pass applies a pending "not" to the top operand if one is
      // waiting, otherwise combines the top two operands with the top binary operator.
      while (operatorStack.Count > 0) {
        if (!ProcessNotOperator(operandStack, operatorStack)) {
          ProcessBinaryOperator(operandStack, operatorStack, sourceString);
        }
      }

      // A valid formula collapses to exactly one expression; empty or whitespace-only input leaves
      // zero, and "1 2" leaves two.
      if (operandStack.Count != 1) {
        throw new FormatException(sourceString);
      }

      IStateFormulaExpression stateFormulaExpression = (IStateFormulaExpression)operandStack.Pop();

      return stateFormulaExpression;
    }

    private IList Tokenize(string sourceString) {
      ArrayList tokenList = new ArrayList();

      // Because the pattern has a capturing group, Regex.Split keeps the matched parentheses and
      // keywords in the result alongside the text between them, so "not(3)" splits into "", "not",
      // "", "(", "3", ")", "". Keyword matching is case-sensitive.
      Regex regex = new Regex(@"([\(\)]|and|or|not)");
      string[] tokenStrings = regex.Split(sourceString);
      foreach (string rawTokenString in tokenStrings) {
        string tokenString = rawTokenString.Trim();
        // Trimming removes surrounding spaces, and the empty pieces Split yields between adjacent
        // delimiters are dropped here.
        if (tokenString.Length > 0) {

          TokenType tokenType = TokenType.Unknown;
          int factId = 0;
          if (tokenString.Equals("(")) {
            tokenType = TokenType.OpenParen;

          } else if (tokenString.Equals(")")) {
            tokenType = TokenType.CloseParen;

          } else if (tokenString.Equals("and")) {
            tokenType = TokenType.And;

          } else if (tokenString.Equals("or")) {
            tokenType = TokenType.Or;

          } else if (tokenString.Equals("not")) {
            tokenType = TokenType.Not;

          } else {
            // Anything that is neither a delimiter nor an int, such as "x" or "1.5", stays Unknown
            // and keeps its text as Value.
            try {
              factId = int.Parse(tokenString);
              tokenType = TokenType.Fact;
            } catch (Exception) {
            }
          }

          Token token = new Token();
          token.TokenType = tokenType;
          if (tokenType == TokenType.Fact) {
            token.Value = factId;
          } else {
            token.Value = tokenString;
          }

          tokenList.Add(token);
        }
      }

      return tokenList;
    }

    /// <summary>
    /// Every completed operand, whether a fact or a reduced binary expression, passes through here
    /// so one pending "not" is applied to it instead of pushing it bare.
    /// </summary>
    private void PushOperand(Stack operandStack, Stack operatorStack, IStateFormulaExpression expression) {
      bool operatorProcessed = ProcessNotOperator(operandStack, operatorStack, expression);
      if (!operatorProcessed) {
        operandStack.Push(expression);
      }
    }

    /// <summary>
    /// Used after a group closes or at the end: if a "not" is on top of the operator stack, the top
    /// operand is popped, wrapped and pushed back. Returns whether that happened; with no operands
    /// it does nothing.
    /// </summary>
    private bool ProcessNotOperator(Stack operandStack, Stack operatorStack) {
      if (operandStack.Count > 0) {
        IStateFormulaExpression expression = (IStateFormulaExpression)operandStack.Pop();
        bool operatorProcessed = ProcessNotOperator(operandStack, operatorStack, expression);
        if (!operatorProcessed) {
          operandStack.Push(expression);
        }
        return operatorProcessed;
      }
      return false;
    }

    /// <summary>
    /// Consumes only one "not" per call: for "not not 1" the fact push yields Not(1), and the
    /// second "not" is applied later by the end loop, giving Not(Not(1)).
    /// </summary>
    private bool ProcessNotOperator(Stack operandStack, Stack operatorStack, IStateFormulaExpression expression) {
      if (operatorStack.Count > 0) {
        Token lastToken = (Token)operatorStack.Peek();
        if (lastToken.TokenType == TokenType.Not) {
          operatorStack.Pop();
          BooleanNotOperatorExpression notOperatorExpression = new BooleanNotOperatorExpression(expression);
          operandStack.Push(notOperatorExpression);
          return true;
        }
      }
      return false;
    }

    private void ProcessBinaryOperator(Stack operandStack, Stack operatorStack, string sourceString) {
      if (operatorStack.Count == 0) {
        return;
      }

      Token token = (Token)operatorStack.Pop();
      // Needs a left and a right operand; "1 and" or "and 2" fails here.
      if (operandStack.Count < 2) {
        throw new FormatException(sourceString);
      }

      // The right operand was pushed last, so it is popped first; this keeps source order in the
      // built expression.
      IStateFormulaExpression expressionRight = (IStateFormulaExpression)operandStack.Pop();
      IStateFormulaExpression expressionLeft = (IStateFormulaExpression)operandStack.Pop();

      IStateFormulaExpression expression = null;
      if (token.TokenType == TokenType.And) {
        expression = new BooleanAndOperatorExpression(expressionLeft, expressionRight);
      } else if (token.TokenType == TokenType.Or) {
        expression = new BooleanOrOperatorExpression(expressionLeft, expressionRight);
      }

      // Pushed via PushOperand so a "not" lying directly beneath the consumed operator is applied
      // to the whole combined expression.
      PushOperand(operandStack, operatorStack, expression);
    }

  } // End class ActionStateFormulaParser
}
