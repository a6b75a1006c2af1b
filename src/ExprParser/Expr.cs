using System;
using System.Globalization;
using System.Text;
using StmParser;

namespace ExprParser
{
    ///<summary> Разобранное выражение </summary>
    public class Expr
    {
        ///<summary> Корень дерева выражения </summary>
        public OptExprBase main;
        
        ///<summary> Разбирает выражение из строки </summary>
        public static Expr FromString(string s)
        {
            int i = 0;
            var e = new Expr();
            e.main = Parse(s, ref i, 0);
            // No whitespace is skipped, so "1 + 2" stops at the space and fails here.
            if (i != s.Length) throw Error(s);
            return e;
        }
        
        static Exception Error(string s) => new FormatException($"Can't parse expression {s}");
        
        ///<summary> Читает с позиции i сумму (lvl = 0), произведение (lvl = 1) или операнд (lvl = 2) </summary>
        static OptExprBase Parse(string s, ref int i, int lvl)
        {
            if (lvl == 2) return ParseOperand(s, ref i);
            string ops = lvl == 0 ? "+-" : "*/";
            OptExprBase res = Parse(s, ref i, lvl + 1);
            // Each new operand is folded into res, which makes each level left-associative:
            // "8-3-2" is (8-3)-2 = 3.
            while (i < s.Length && ops.IndexOf(s[i]) != -1)
            {
                char op = s[i++];
                res = new OptBinExpr(op, res, Parse(s, ref i, lvl + 1));
            }
            return res;
        }
        
        static OptExprBase ParseOperand(string s, ref int i)
        {
            if (i == s.Length) throw Error(s);
            int start = i;
            char c = s[i++];
            if (c == '(')
            {
                OptExprBase res = Parse(s, ref i, 0);
                if (i == s.Length || s[i++] != ')') throw Error(s);
                return res;
            }
            if (c == '-')
            {
                OptExprBase res = ParseOperand(s, ref i);
                // A minus before a number literal gives a negative literal. Before anything else
                // it becomes 0 - operand.
                if (res is OptLiteralExpr l && l.val is double d) return new OptLiteralExpr(-d);
                return new OptBinExpr('-', new OptLiteralExpr(0.0), res);
            }
            if (c == '"')
            {
                var sb = new StringBuilder();
                for (; i < s.Length && s[i] != '"'; ++i)
                {
                    if (s[i] == '\\' && i + 1 < s.Length) ++i;
                    sb.Append(s[i]);
                }
                // An unclosed string throws. Otherwise i++ steps past the closing quote.
                if (i++ == s.Length) throw Error(s);
                return new OptLiteralExpr(sb.ToString());
            }
            if (char.IsDigit(c) || c == '.')
            {
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '.' || (s[i] == '+' || s[i] == '-') && char.ToUpper(s[i - 1]) == 'E')) ++i;
                // The scan also takes letters and a sign right after E. So "1.5e-3" is one token,
                // and "1x" fails here.
                if (!double.TryParse(s.Substring(start, i - start), NumberStyles.Float, StmBase.nfi, out double d)) throw Error(s);
                return new OptLiteralExpr(d);
            }
            if (char.IsLetter(c) || c == '_')
            {
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) ++i;
                // Names are lowercased, so "NULL" also gives the null literal.
                string name = s.Substring(start, i - start).ToLower();
                return name == "null" ? new OptLiteralExpr(null) : new OptVarExpr(name);
            }
            throw Error(s);
        }
    }
}
