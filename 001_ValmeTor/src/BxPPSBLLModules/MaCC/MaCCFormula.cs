// Costing (MaCC): the formulas of cost and price schema lines. A formula is arithmetic (+ - * /,
// parentheses, numbers with a decimal point) over names (a line's result "L10", an intermediate
// cost's code, a source field such as "MaterialCost", "S1".."S9" and "S0" for the line's source
// fields, "V" for its value) and the functions MIN, MAX, ABS and ROUND(x; digits).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BxPPSBLLModules.MaCC
{
    /// <summary>
    /// Recursive-descent evaluator that parses and computes in one pass, with one instance per
    /// evaluation. Expression handles + and -, Term handles * and /, and Factor handles signs,
    /// parentheses, numbers, names and calls. As a result * binds tighter than +, and operators of
    /// equal rank go left to right, so 10 - 2 - 3 gives 5.
    /// </summary>
    public class MaCCFormula
    {
        private readonly string myText;
        private readonly Func<string, decimal?> myResolve;
        /// <summary>
        /// Index of the next unread character. Every reader advances it, and Evaluate checks it
        /// after parsing to detect leftover text.
        /// </summary>
        private int myPos;

        private MaCCFormula(string text, Func<string, decimal?> resolve)
        {
            myText = text;
            myResolve = resolve;
        }

        /// <summary>
        /// The formula's value; the names are looked up through <paramref name="resolve"/> (null for
        /// an unknown name). On an error the value is 0 and <paramref name="error"/> tells why.
        /// </summary>
        public static decimal Evaluate(string formula, Func<string, decimal?> resolve, out string error)
        {
            error = null;
            try
            {
                // A null formula is parsed as empty, which fails in Factor with "value expected at
                // the end".
                MaCCFormula parser = new MaCCFormula(formula ?? "", resolve);
                decimal value = parser.Expression();
                parser.Skip();
                // A formula must be consumed completely: "1 2" parses 1, stops at the '2', and
                // reports "Unexpected '2' at position 3".
                if (parser.myPos < parser.myText.Length)
                    throw new FormatException("Unexpected '" + parser.myText[parser.myPos] + "' at position " + (parser.myPos + 1));
                return value;
            }
            catch (Exception e) when (e is FormatException || e is DivideByZeroException || e is OverflowException)
            {
                error = "Formula '" + formula + "': " + e.Message;
                return 0m;
            }
        }

        /// <summary>Whether the formula is well formed (every name counts as known).</summary>
        public static bool Check(string formula, out string error)
        {
            // Every name resolves to 1, so only syntax, unknown functions, argument counts and
            // literal zero divisors such as "x / 0" can fail here.
            Evaluate(formula, name => 1m, out error);
            return error == null;
        }

        /// <summary>The names a formula uses, in order, each once.</summary>
        public static List<string> Names(string formula)
        {
            List<string> names = new List<string>();
            string error;
            // Names are collected as the resolver is called, so function names are not included.
            // For a malformed formula the list holds only the names read before the error, and the
            // error itself is discarded.
            Evaluate(formula, name => { if (!names.Contains(name)) names.Add(name); return 1m; }, out error);
            return names;
        }

        private void Skip()
        {
            while (myPos < myText.Length && char.IsWhiteSpace(myText[myPos]))
                myPos++;
        }

        /// <summary>
        /// Skips whitespace first, then consumes the character only when it matches.
        /// </summary>
        private bool Take(char c)
        {
            Skip();
            if (myPos < myText.Length && myText[myPos] == c)
            {
                myPos++;
                return true;
            }
            return false;
        }

        private decimal Expression()
        {
            decimal value = Term();
            while (true)
            {
                if (Take('+')) value += Term();
                else if (Take('-')) value -= Term();
                else return value;
            }
        }

        private decimal Term()
        {
            decimal value = Factor();
            while (true)
            {
                if (Take('*')) value *= Factor();
                else if (Take('/'))
                {
                    decimal divisor = Factor();
                    // An explicit zero divisor raises DivideByZeroException with its own message,
                    // which Evaluate turns into the error text.
                    if (divisor == 0m)
                        throw new DivideByZeroException("division by zero");
                    value /= divisor;
                }
                else return value;
            }
        }

        private decimal Factor()
        {
            // Signs recurse, so "--2" is 2 and "-(1+2)" is -3.
            if (Take('-')) return -Factor();
            if (Take('+')) return Factor();
            if (Take('('))
            {
                decimal value = Expression();
                if (!Take(')')) throw new FormatException("')' expected");
                return value;
            }
            Skip();
            if (myPos >= myText.Length) throw new FormatException("value expected at the end");
            char c = myText[myPos];
            int start = myPos;
            if (char.IsDigit(c) || c == '.')
            {
                // Digits and dots are taken greedily, so "1.2.3" is read as one token and
                // decimal.Parse rejects it with a FormatException. AllowDecimalPoint alone permits
                // no sign, exponent or thousands separator.
                while (myPos < myText.Length && (char.IsDigit(myText[myPos]) || myText[myPos] == '.'))
                    myPos++;
                return decimal.Parse(myText.Substring(start, myPos - start), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
            }
            string name;
            if (c == '[')
            {
                // Brackets allow names with spaces or other characters, and the content is
                // trimmed, so "[ Material Cost ]" resolves "Material Cost". Nesting is not
                // supported; the first ']' ends the name.
                int end = myText.IndexOf(']', start);
                if (end < 0) throw new FormatException("']' expected");
                name = myText.Substring(start + 1, end - start - 1).Trim();
                myPos = end + 1;
            }
            else if (char.IsLetter(c) || c == '_')
            {
                while (myPos < myText.Length && (char.IsLetterOrDigit(myText[myPos]) || myText[myPos] == '_'))
                    myPos++;
                name = myText.Substring(start, myPos - start);
                // A name directly followed by '(' is a function call, matched case-insensitively,
                // so "min(" works. Plain names reach the resolver with their case unchanged.
                if (Take('('))
                    return Function(name.ToUpperInvariant());
            }
            else
                throw new FormatException("Unexpected '" + c + "' at position " + (myPos + 1));
            decimal? found = myResolve(name);
            // The resolver returning null is how an unknown name is signalled.
            if (found == null) throw new FormatException("unknown name '" + name + "'");
            return found.Value;
        }

        private decimal Function(string name)
        {
            List<decimal> args = new List<decimal>();
            // An empty list such as "MAX()" parses, then fails below as a wrong number of
            // arguments.
            if (!Take(')'))
            {
                do args.Add(Expression());
                while (Take(';') || Take(','));
                if (!Take(')')) throw new FormatException("')' expected after the arguments of " + name);
            }
            switch (name)
            {
                case "MIN": if (args.Count > 0) { decimal m = args[0]; foreach (decimal a in args) m = Math.Min(m, a); return m; } break;
                case "MAX": if (args.Count > 0) { decimal m = args[0]; foreach (decimal a in args) m = Math.Max(m, a); return m; } break;
                case "ABS": if (args.Count == 1) return Math.Abs(args[0]); break;
                // The digit count is truncated by the cast, so 2.7 gives 2. AwayFromZero makes
                // ROUND(2.5) 3 and ROUND(-2.5) -3.
                case "ROUND": if (args.Count == 1 || args.Count == 2) return Math.Round(args[0], args.Count == 2 ? (int)args[1] : 0, MidpointRounding.AwayFromZero); break;
                default: throw new FormatException("unknown function " + name);
            }
            // Reached through break when a known function gets an argument count it does not
            // accept.
            throw new FormatException("wrong number of arguments for " + name);
        }
    }
}
