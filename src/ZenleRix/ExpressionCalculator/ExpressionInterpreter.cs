/*
 * Turns an infix string into a postfix token list with the shunting-yard method, caches that list,
 * and evaluates it on a stack. Calculate normalises the text in FormatExpression. GetPostFix then
 * calls GetNextToken repeatedly, and ProcessPostfix computes the float. The data field is shared
 * state: Calculate sets it and GetNextToken hands it to the token factory. Because the cache is
 * keyed only by the input text, a later call with different data reuses tokens built with the
 * earlier data.
 */
namespace ZenleRix.ExpressionCalculator
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;

    // http://office.microsoft.com/en-us/excel-help/excel-functions-by-category-HP005209168.aspx
    // http://msdn.microsoft.com/ru-ru/library/ms173224.aspx
    // https://groups.google.com/group/scriptinlua/browse_thread/thread/73977cfd57896d0b

    public class ExpressionInterpreter<InterpretationType> where InterpretationType : IInterpretationData
    {
        protected IInterpretationData data;
        /// <summary>
        /// Keyed by the raw, unformatted input. The cached token objects, including bracket and
        /// separator offsets, are reused on every later call.
        /// </summary>
        protected Dictionary<string, List<ExpressionToken>> executableExpressions = new Dictionary<string, List<ExpressionToken>>();
        protected ExpressionTokenFactory tokenFactory = new ExpressionTokenFactory();

        public ExpressionInterpreter()
        {
        }

        /// <summary>
        /// A null or empty input throws before the try block, so those exceptions reach the caller
        /// unwrapped. Every later failure is rethrown as a plain Exception that carries the input
        /// and the inner exception's text.
        /// </summary>
        public virtual float Calculate(string input, IInterpretationData data = null)
        {
            if (input == null)
                throw new ArgumentNullException("No input");
            if (input == string.Empty)
                throw new ArgumentException("No input");

            // Must be stored before parsing, because GetNextToken reads this field rather than a
            // parameter.
            this.data = data;

            try
            {
                List<ExpressionToken> postfix;
                if (!executableExpressions.TryGetValue(input, out postfix))
                {
                    string formattedInput = FormatExpression(input);

                    // Construct the Pushdown Automaton (PDA) and execute Shunting Yard algoritm
                    postfix = GetPostFix(formattedInput, tokenFactory);

                    executableExpressions[input] = postfix;
                }

                return ProcessPostfix(postfix);
            }
            catch (Exception exception)
            {
                throw new Exception("Unable to calculate interpreter input: " + input + "\n" + exception);
            }
        }

        /// <summary>
        /// Values go straight to the output. Functions and operators wait on the stack until
        /// precedence or a bracket releases them. For "2+3*4", + stays on the stack because * binds
        /// tighter, which gives 2 3 4 * +.
        /// </summary>
        protected virtual List<ExpressionToken> GetPostFix(string input, ExpressionTokenFactory tokenFactory)
        {
            List<ExpressionToken> postfix = new List<ExpressionToken>();
            Stack<ExpressionToken> stack = new Stack<ExpressionToken>();
            int position = 0;
            while (position < input.Length)
            {
                ExpressionToken newToken = GetNextToken(ref position, input, tokenFactory);
                // Parsing stops at the first position where no prefix forms a token; that
                // position is reported as an error.
                if (newToken == null)
                    throw new ArgumentException("Unknown token at position " + position);
                if (newToken is ExpressionValue)
                {
                    postfix.Add(newToken);
                }
                else if (newToken is ExpressionFunction)
                {
                    stack.Push(newToken);
                }
                else if (newToken is LeftBracket)
                {
                    // Checked before Separator because LeftBracket derives from it.
                    // LastSeparatorPosition marks the output index just after the bracket, which
                    // is where the first argument starts.
                    postfix.Add(newToken);
                    stack.Push(newToken);
                    ((LeftBracket)newToken).LastSeparatorPosition = postfix.Count;
                }
                else if (newToken is Separator)
                {
                    // Moves pending operators out up to the nearest bracket. A separator outside
                    // any bracket empties the stack, and Peek then throws
                    // InvalidOperationException.
                    while (!(stack.Peek() is LeftBracket))
                    {
                        postfix.Add(stack.Pop());
                    }

                    LeftBracket LeftBracket = (LeftBracket)stack.Peek();
                    Separator separator = (Separator)newToken;

                    // Records how many tokens were emitted since the previous separator or the
                    // bracket. For "(1,2)" the bracket gets 1 and the comma gets 1, the latter set
                    // when the right bracket closes the group.
                    LeftBracket.LastSeparator.NextSeparator = postfix.Count - LeftBracket.LastSeparatorPosition;
                    separator.Level = LeftBracket.LastSeparator.Level + 1;
                    LeftBracket.LastSeparator = separator;

                    postfix.Add(newToken);
                    LeftBracket.LastSeparatorPosition = postfix.Count;
                }
                else if (newToken is RightBracket)
                {
                    while (true)
                    {
                        // An unmatched right bracket empties the stack, and Pop then throws.
                        ExpressionToken token = stack.Pop();
                        if (!(token is LeftBracket))
                            postfix.Add(token);
                        else
                        {
                            LeftBracket leftBracket = (LeftBracket)token;
                            leftBracket.LastSeparator.NextSeparator = postfix.Count - leftBracket.LastSeparatorPosition;
                            break;
                        }
                    }
                }
                else if (newToken is ExpressionOperator)
                {
                    if (stack.Count > 0)
                    {
                        ExpressionToken top = stack.Peek();
                        bool loop = true;
                        while (loop)
                        {
                            if (top == null || !(top is ExpressionOperator))
                                break;

                            ExpressionOperator currentOperator = (ExpressionOperator)newToken;
                            ExpressionOperator oldOperator = (ExpressionOperator)top;
                            // Left-associative operators release any top operator of equal or
                            // higher precedence. Right-associative ones stay put on a tie, so
                            // "2^3^2" gives 2 3 2 ^ ^, which is 2^(3^2) = 512.
                            if (currentOperator.Associativity == Associativity.Left && oldOperator.Precedence >= currentOperator.Precedence)
                            {
                                postfix.Add(stack.Pop());
                            }
                            else if (oldOperator.Associativity == Associativity.Right && oldOperator.Precedence > currentOperator.Precedence)
                            {
                                postfix.Add(stack.Pop());
                            }
                            else
                            {
                                loop = false;
                            }

                            top = stack.Count > 0 ? stack.Peek() : null;
                        }
                    }

                    stack.Push(newToken);
                }
            }

            while (stack.Count > 0)
            {
                ExpressionToken token = stack.Pop();
                if ((token is LeftBracket) || (token is RightBracket))
                    throw new ArgumentException("Wrong brackets!");

                postfix.Add(token);
            }

            return postfix;
        }

        /// <summary>
        /// Operands sit on a stack and each operator or function replaces its inputs with a new
        /// Number. Too few operands makes Pop throw, and Calculate wraps that exception.
        /// </summary>
        protected virtual float ProcessPostfix(List<ExpressionToken> postfix)
        {
            Stack<ExpressionToken> stack = new Stack<ExpressionToken>();

            ExpressionToken token = null;
            int i = 0;
            while (i < postfix.Count)
            {
                token = postfix[i++];
                if (token is ExpressionValue)
                    stack.Push(token);

                // LeftBracket lands here too. The index jumps past ToSkip tokens, which are never
                // evaluated.
                if (token is Separator)
                {
                    int skip = ((Separator)token).ToSkip;
                    i += skip;
                }
                else if (token is ExpressionOperator)
                {
                    // The value popped first is the right operand, so "5 2 -" computes 5 - 2.
                    ExpressionValue secondOperand = (ExpressionValue)stack.Pop();
                    ExpressionValue firstOperand = (ExpressionValue)stack.Pop();

                    float result = ((ExpressionOperator)token).Calculate(firstOperand.Value, secondOperand.Value);
                    stack.Push(new Number(result));
                }
                else if (token is ExpressionFunction)
                {
                    ExpressionValue operand = (ExpressionValue)stack.Pop();
                    float result = ((ExpressionFunction)token).Calculate(operand.Value);
                    stack.Push(new Number(result));
                }
            }

            // An empty postfix yields 0. More than one value left over means the operands did not
            // match the operators.
            float owernResult = 0;
            if (stack.Count > 0)
            {
                owernResult = ((ExpressionValue)stack.Pop()).Value;
                if (stack.Count != 0)
                    throw new ArgumentException("Wrong command");
            }

            return owernResult;
        }

        /// <summary>
        /// Tries every prefix of the remaining input and keeps the longest one the factory accepts,
        /// without stopping at a rejected prefix. When no prefix matches, it returns null and
        /// leaves position unchanged.
        /// </summary>
        protected virtual ExpressionToken GetNextToken(ref int position, string input, ExpressionTokenFactory tokenFactory)
        {
            ExpressionToken token = null;

            string line = input.Substring(position);
            int length = 0;
            int tokenLength = 0;
            while (length++ < line.Length)
            {
                string buffer = line.Substring(0, length);
                ExpressionToken legalToken = tokenFactory.GetToken(buffer, data);
                if (legalToken != null)
                {
                    token = legalToken;
                    tokenLength = length;
                }
            }

            if (token != null)
            {
                position += tokenLength;
            }

            return token;
        }

        /// <summary>
        /// Removes spaces and maps both '.' and ',' to the current culture's decimal separator, so
        /// that float.Parse in Number reads the digits. Subtraction needs two operands, so a minus
        /// at the start or after "(" gets a zero left operand inserted.
        /// </summary>
        protected virtual string FormatExpression(string input)
        {
            string result = input;
            result = result.Replace(" ", string.Empty);

            string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            result = result.Replace(".", decimalSeparator);
            result = result.Replace(",", decimalSeparator);

            // ^ -123+567
            result = System.Text.RegularExpressions.Regex.Replace(result, @"^\-", "0-");
            // (-123+567
            result = System.Text.RegularExpressions.Regex.Replace(result, @"\(\-", "(0-");

            return result;
        }
    }
}
