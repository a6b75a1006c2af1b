/*
 * A variable-reference leaf that looks its name up in the numeric map first, then in the string
 * map, giving null when the name is in neither.
 */
using System;
using System.Collections.Generic;

namespace ExprParser
{
    ///<summary> Значение переменной; null, если она не задана </summary>
    public sealed class OptVarExpr : OptExprBase
    {
        ///<summary> Имя переменной в нижнем регистре </summary>
        public string name;
        
        public OptVarExpr(string name)
        {
            this.name = name;
        }
        
        public override object Calc(Dictionary<string, double> nvs, Dictionary<string, string> svs)
        {
            // Needs non-null maps. GetRes passes null, so GetRes fits only literal nodes.
            if (nvs.TryGetValue(name, out double d)) return d;
            return svs.TryGetValue(name, out string s) ? s : null;
        }
        
        public override bool ReadsVar(string vn) => name == vn;
        
        /// <summary>
        /// f returns null for names it leaves alone, and a null result keeps this node.
        /// </summary>
        public override OptExprBase ReplaceVars(Func<string, OptExprBase> f) => f(name) ?? this;
        
        public override string ToString()
        {
            string Result = name;
            return Result;
        }
    }
}
