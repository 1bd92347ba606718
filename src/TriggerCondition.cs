/*
 * Turns condition strings such as "Level >= 5 && Wins > 3" into TriggerCondition trees and
 * evaluates them against a User. TriggerConditionInterpreter registers operator and parameter
 * tokens and converts the input to postfix with a shunting-yard pass. It caches that postfix by
 * the raw string and folds it into a tree of TriggerCondition nodes. IsTriggerConditionValid then
 * walks the tree: And and Or nodes combine their children, comparison nodes read one User
 * statistic and compare it with a constant, and leaf nodes count as true.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections.Generic;
using ZenleRix.ExpressionCalculator;

/// <summary>
/// Carries one TriggerCondition as interpretation data for the expression-calculator interfaces.
/// </summary>
public class TriggerConditionInterpretationData : ZenleRix.ExpressionCalculator.IInterpretationData
{
    public TriggerCondition triggerCondition;

    public TriggerConditionInterpretationData(TriggerCondition triggerCondition)
    {
        this.triggerCondition = triggerCondition;
    }
}

[Serializable]
public class TriggerCondition
{
    public TriggerConditionParameterType parameterType;
    public TriggerConditionOperatorType operatorType;
    public object value;
    public TriggerCondition left;
    public TriggerCondition right;

    public override string ToString()
    {
        // Example: Level >= 5 prints as "(Level GreaterThanOrEqual 5)", using the enum names.
        if (left != null && right != null)
        {
            return "(" + left + ' ' + operatorType + ' ' + right + ')';
        }
        else if (value != null)
        {
            return value.ToString();
        }
        else
        {
            return parameterType.ToString();
        }
    }

    public bool IsTriggerConditionValid(User userData)
    {
        if (this == null)
        {
            Debug.LogError("Checking trigger conditon for without trigger condition!");
            return false;
        }

        // Leaves, and any node missing one child, fall through to true.
        if (left != null && right != null)
        {
            if (operatorType == TriggerConditionOperatorType.And)
            {
                // Short-circuits: a false left side of And skips the right side, and a true left
                // side of Or does the same.
                return left.IsTriggerConditionValid(userData) && right.IsTriggerConditionValid(userData);
            }
            else if (operatorType == TriggerConditionOperatorType.Or)
            {
                return left.IsTriggerConditionValid(userData) || right.IsTriggerConditionValid(userData);
            }
            else if (left.parameterType != TriggerConditionParameterType.None && right.value != null)
            {
                // Example: with Level 7 and right.value 5, GreaterThanOrEqual evaluates 7 >= 5 and
                // returns true.
                int userValue = GetUserValueByParameterType(left.parameterType, userData);

                if (operatorType == TriggerConditionOperatorType.Equal)
                {
                    return (userValue == Convert.ToInt32(right.value));
                }
                else if (operatorType == TriggerConditionOperatorType.LesserThan)
                {
                    return (userValue < Convert.ToInt32(right.value));
                }
                else if (operatorType == TriggerConditionOperatorType.LesserThanOrEqual)
                {
                    return (userValue <= Convert.ToInt32(right.value));
                }
                else if (operatorType == TriggerConditionOperatorType.GreaterThan)
                {
                    return (userValue > Convert.ToInt32(right.value));
                }
                else if (operatorType == TriggerConditionOperatorType.GreaterThanOrEqual)
                {
                    return (userValue >= Convert.ToInt32(right.value));
                }
            }

            Debug.LogError("Couldn't validate triggerCondition. Maybe there is a new TriggerConditionOperatorType, which is not handled?");
            return false;
        }

        return true;
    }

    private int GetUserValueByParameterType(TriggerConditionParameterType parameterType, User userData)
    {
        switch (parameterType)
        {
            // None, and any parameter not listed below, logs an error and yields 0, which then
            // still takes part in the comparison.
            case TriggerConditionParameterType.None:
                Debug.LogError("ParameterType in GetUserValueByParamterType in TriggeredRewardData is None!");
                return 0;
            case TriggerConditionParameterType.Level:
                return userData.Level;
            case TriggerConditionParameterType.Wins:
                return userData.Wins;
            case TriggerConditionParameterType.Loses:
                return userData.Loses;
            case TriggerConditionParameterType.Experience:
                return userData.Experience;
            case TriggerConditionParameterType.Trophies:
                return userData.Trophies;
            case TriggerConditionParameterType.Gems:
                return userData.Gems;
            case TriggerConditionParameterType.Gold:
                return userData.Gold;
            case TriggerConditionParameterType.ConsecutiveLoses:
                return userData.LosesAttacksInRow;
            case TriggerConditionParameterType.ArenaId:
                // Reads the level of the user's current arena.
                return userData.GetCurrentArena().level;
        }

        Debug.LogError("Invalid ParameterType in GetUserValueByParamterType!");
        return 0;
    }
}



public class TriggerConditionInterpreter : ExpressionInterpreter<TriggerConditionInterpretationData>
{
    public TriggerConditionInterpreter()
    {
        // Operator symbols map to the And, Or and comparison classes, whose Precedence values
        // drive GetPostFix.
        tokenFactory.RegisterToken<And>("&&");
        tokenFactory.RegisterToken<Or>("||");

        tokenFactory.RegisterToken<GreaterThan>(">");
        tokenFactory.RegisterToken<GreaterThanOrEqual>(">=");
        tokenFactory.RegisterToken<LesserThan>("<");
        tokenFactory.RegisterToken<LesserThanOrEqual>("<=");
        tokenFactory.RegisterToken<Equal>("==");

        //Register parameter tokens dynamically:
        var tokenNames = System.Enum.GetNames(typeof(TriggerConditionParameterType));

        for (int index = 0; index < tokenNames.Length; ++index)
        {
            // Names that are already registered are skipped, leaving the existing tokens
            // unchanged.
            if (tokenFactory.HasToken(tokenNames[index])) continue;

            tokenFactory.RegisterToken<MatchedTriggerConditionParameter>(tokenNames[index]);
        }
    }

    public TriggerCondition ParseTriggerCondition(string input)
    {
        List<ExpressionToken> postfix;

        // The postfix list is cached by the unformatted input string, so repeated parses skip
        // tokenizing; each call still builds a fresh tree, so callers never share nodes.
        if (!executableExpressions.TryGetValue(input, out postfix))
        {
            var formattedInput = FormatExpression(input);
            postfix = GetPostFix(formattedInput, tokenFactory);
            executableExpressions[input] = postfix;
        }

        var triggerCondition = ProcessPostfix(postfix);

        return triggerCondition;
    }

    protected override List<ExpressionToken> GetPostFix(string input, ExpressionTokenFactory tokenFactory)
    {
        var outputQueue = new List<ExpressionToken>(); //polish notation, reversed
        var operatorStack = new Stack<ExpressionToken>();

        var index = 0;

        while (index < input.Length)
        {
            var token = GetNextToken(ref index, input, tokenFactory);
            // Any text the factory cannot match stops parsing with ArgumentException.
            if (token == null) throw new ArgumentException("Unknown token at position " + index);

            if (token is ExpressionValue || token is TriggerConditionParameter)
            {
                outputQueue.Add(token);
            }
            else if (token is ExpressionFunction)
            {
                operatorStack.Push(token);
            }
            else if (token is LeftBracket)
            {
                // A left bracket goes both to the output and to the stack; ProcessPostfix has no
                // branch for it, so it is passed over there.
                outputQueue.Add(token);
                operatorStack.Push(token);
                ((LeftBracket)token).LastSeparatorPosition = outputQueue.Count;
            }
            else if (token is Separator)
            {
                // A separator is only valid inside brackets: operators back to the nearest left
                // bracket are flushed, and with no bracket the stack empties and Peek throws
                // InvalidOperationException.
                while (!(operatorStack.Peek() is LeftBracket))
                {
                    outputQueue.Add(operatorStack.Pop());
                }

                //Skipping argument with count of remaining operators after calculation
                var leftBracket = (LeftBracket)operatorStack.Peek();
                var separator = (Separator)token;

                // Records how many tokens the previous argument emitted and numbers this separator
                // one level above the last one; ProcessPostfix later advances index by the
                // separator's ToSkip.
                leftBracket.LastSeparator.NextSeparator = outputQueue.Count - leftBracket.LastSeparatorPosition;
                separator.Level = leftBracket.LastSeparator.Level + 1;
                leftBracket.LastSeparator = separator;

                outputQueue.Add(token);

                leftBracket.LastSeparatorPosition = outputQueue.Count;
            }
            else if (token is RightBracket)
            {
                while (true)
                {
                    // An unmatched right bracket empties the stack, and Pop then throws
                    // InvalidOperationException.
                    var nextToken = operatorStack.Pop();

                    if (!(nextToken is LeftBracket))
                    {
                        outputQueue.Add(nextToken);
                    }
                    else
                    {
                        var leftBracket = (LeftBracket)nextToken;
                        leftBracket.LastSeparator.NextSeparator = outputQueue.Count - leftBracket.LastSeparatorPosition; 
                        break;
                    }

                }
            }
            else if(token is TriggerConditionOperator)
            {
                if (operatorStack.Count > 0)
                {
                    var top = operatorStack.Peek();
                    var loopCondition = true;

                    while (loopCondition)
                    {
                        if (top == null || !(top is TriggerConditionOperator))
                        {
                            break;
                        }

                        var o1 = (TriggerConditionOperator)token;
                        var o2 = (TriggerConditionOperator)top;

                        // Higher-precedence operators already on the stack are emitted first.
                        // Example: for "Level >= 5 && Wins > 3", >= (6) is popped when && (5)
                        // arrives, while > (6) is pushed on top of &&, which gives Level 5 >= Wins
                        // 3 > &&.
                        if (o1.Associativity == Associativity.Left && o2.Precedence >= o1.Precedence)
                        {
                            outputQueue.Add(operatorStack.Pop());
                        }
                        else if (o2.Associativity == Associativity.Right && o2.Precedence > o1.Precedence)
                        {
                            outputQueue.Add(operatorStack.Pop());
                        }
                        else
                        {
                            loopCondition = false;
                        }

                        top = operatorStack.Count > 0 ? operatorStack.Peek() : null;
                    }
                }
                operatorStack.Push(token);
            }
        }

        while (operatorStack.Count > 0)
        {
            var op = operatorStack.Pop();

            // A left bracket still on the stack here was never closed.
            if (op is LeftBracket || op is RightBracket)
            {
                throw new System.ArgumentException("Wrong brackets!");
            }
            outputQueue.Add(op);
        }

        return outputQueue;
    }

    protected TriggerCondition ProcessPostfix(List<ExpressionToken> postfix)
    {
        var valueStack = new Stack<TriggerCondition>();
        var count = postfix.Count;

        var index = 0;
        ExpressionToken token;

        while (index < count)
        {
            token = postfix[index++];

            // Constants and parameters become leaf nodes, pushed for later operators to take.
            if (token is ExpressionValue)
            {
                var triggerConditionValue = new TriggerCondition();
                triggerConditionValue.value = ((ExpressionValue)token).Value;
                valueStack.Push(triggerConditionValue);
            }
            if (token is TriggerConditionParameter)
            {
                var triggerConditonParameter = new TriggerCondition();
                triggerConditonParameter.parameterType = ((TriggerConditionParameter)token).Value;
                valueStack.Push(triggerConditonParameter);
            }
            if (token is Separator)
            {
                var toSkip = ((Separator)token).ToSkip;
                index += toSkip;
            }
            else if (token is TriggerConditionOperator)
            {
                var triggerCondition = new TriggerCondition();
                // The right operand is popped first because it was pushed last; an operator
                // without two operands makes Pop throw InvalidOperationException.
                var right = valueStack.Pop();
                var left = valueStack.Pop();

                triggerCondition.left = left;
                triggerCondition.right = right;
                // Example: Level, 5, >= builds a node with left Level, right 5 and operatorType
                // GreaterThanOrEqual.
                triggerCondition.operatorType = ((TriggerConditionOperator)token).Type;

                valueStack.Push(triggerCondition);
            }
        }

        // Returns the top node, which is the only one left for a well-formed expression; an empty
        // postfix yields null.
        return valueStack.Count > 0 ? valueStack.Peek() : null;
    }
}
