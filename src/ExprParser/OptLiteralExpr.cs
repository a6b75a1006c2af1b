/*
 * A constant node: Calc ignores both variable maps and returns the stored value, and ToString
 * prints it in expression syntax.
 */
using System.Collections.Generic;
using StmParser;

namespace ExprParser
{
    ///<summary> Константа: число, строка или null </summary>
    public sealed class OptLiteralExpr : OptExprBase, IOptLiteralExpr
    {
        ///<summary> Значение константы </summary>
        public object val;
        
        public OptLiteralExpr(object val)
        {
            this.val = val;
        }
        
        public override object Calc(Dictionary<string, double> nvs, Dictionary<string, string> svs) => val;
        
        public override string ToString()
        {
            // Doubles print with round-trip format "R" using StmBase.nfi. Strings are quoted with
            // \ and " escaped. Anything else, including null, prints as null.
            string Result = val is double d ? d.ToString("R", StmBase.nfi) : val is string s ? $"\"{s.Replace("\\", "\\\\").Replace("\"", "\\\"")}\"" : "null";
            return Result;
        }
    }
}
