/*
 * Turns expression text into token objects, using a table of exact symbols and a number pattern
 * built from the current culture's decimal separator. The constructor fills both before any
 * lookup. GetToken tries the symbol table first, then the number pattern, and creates the token by
 * reflection from the text and the interpretation data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZenleRix.ExpressionCalculator
{
    public class ExpressionTokenFactory
    {
        /// <summary>
        /// Several symbols may map to one type: "/" and "\" both give Division, and each bracket
        /// style gives LeftBracket or RightBracket.
        /// </summary>
        private Dictionary<string, System.Type> RegisteredTokens;
        string[] patterns;

        /// <summary>
        /// Creates a new instance of the <see cref="ExpressionTokenFactory"/>.
        /// </summary>
        public ExpressionTokenFactory()
        {
            this.RegisteredTokens = new Dictionary<string, Type>();

            //The number regex uses the current culture's decimal separator, so numbers
            //written with a non-dot separator are still recognised:
            //"^(\d+(YOUR_SEPARATOR\d*)?)$"
            string DECIMAL_SEPARATOR = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // Escaping keeps a "." separator from matching any character. With "," the pattern
            // accepts "3", "3," and "3,5" but rejects ",5", "3.5" and "-3".
            string quotedDecimalSeparator = Regex.Escape(DECIMAL_SEPARATOR);
            patterns = new string[] { @"^(\d+("
                + quotedDecimalSeparator
                + @"\d*)?)$" };

            this.RegisterToken<Addition>("+");
            this.RegisterToken<Subtraction>("-");
            this.RegisterToken<Multiplication>("*");
            this.RegisterToken<Division>("/");
            this.RegisterToken<Division>("\\"); // Alternative symbol
            this.RegisterToken<Power>("^");
            this.RegisterToken<LeftBracket>("(");
            this.RegisterToken<LeftBracket>("[");
            this.RegisterToken<LeftBracket>("{");
            this.RegisterToken<RightBracket>(")");
            this.RegisterToken<RightBracket>("]");
            this.RegisterToken<RightBracket>("}");
            this.RegisterToken<Separator>(":");
        }

        // IsNumber is actually "IsNumber with custom separator"
        public bool IsNumber(string str)
        {
            return patterns.Any(p => Regex.Match(str, p).Success);
        }

        public bool HasToken(string exact)
        {
            return this.RegisteredTokens.ContainsKey(exact);
        }

        public ExpressionToken GetToken(string exact, IInterpretationData data)
        {
            ExpressionToken token = null;

            if (this.RegisteredTokens.TryGetValue(exact, out var tokenType))
            {
                // The registered type needs a constructor taking (string, IInterpretationData), or
                // this call fails here rather than at registration.
                token = (ExpressionToken)Activator.CreateInstance(tokenType, exact, data);
            }
            else if (IsNumber(exact))
            {
                token = (ExpressionToken)Activator.CreateInstance(typeof(Number), exact, data);
            }

            // Null when the text is neither a registered symbol nor a number.
            return token;
        }

        public void RegisterToken<T>(string name)where T : ExpressionToken
        {
            // Registering a symbol twice throws, so built-in symbols such as "+" cannot be
            // remapped.
            if (this.RegisteredTokens.ContainsKey(name))
            {
                throw new NotSupportedException("Token for predicate already added");
            }

            this.RegisteredTokens[name] = typeof(T);
        }

        private bool Match(string cand, params string[] names)
        {
            foreach (string s in names)
            {
                // Equality ignores case under the invariant culture. The method returns true on
                // the first equal name and false when no names are given.
                if (s.Equals(cand, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

    }

}
