/*
 * A binary arithmetic node evaluates both children and combines the results; + joins text when
 * either side is a string. Optimize folds the node into a literal once both optimized children are
 * literals. Optimize and ReplaceVars return this when no child changed, and callers compare by
 * reference to detect changes. ToString adds parentheses only where operator priority needs them.
 */
using System;
using System.Collections.Generic;
using StmParser;

namespace ExprParser
{
    ///<summary> Операция + - * / над двумя выражениями </summary>
    public sealed class OptBinExpr : OptExprBase
    {
        public char op;
        public OptExprBase l, r;
        
        public OptBinExpr(char op, OptExprBase l, OptExprBase r)
        {
            this.op = op;
            this.l = l;
            this.r = r;
        }
        
        ///<summary> + соединяет текст, если хоть одна сторона строка; иначе операция над числами </summary>
        static object Apply(char op, object a, object b)
        {
            // For example, "a"+1 joins "a" with ObjToStr applied to 1, instead of adding numbers.
            if (op == '+' && (a is string || b is string)) return StmBase.ObjToStr(a) + StmBase.ObjToStr(b);
            double x = StmBase.ObjToNum(a), y = StmBase.ObjToNum(b);
            switch (op)
            {
                case '+': return x + y;
                case '-': return x - y;
                case '*': return x * y;
                // Any op other than +, - and * divides. With doubles, division by zero gives
                // infinity or NaN instead of throwing.
                default: return x / y;
            }
        }
        
        ///<summary> Приоритет: 0 для + -, 1 для * /, 2 для операнда </summary>
        static int Priority(OptExprBase e) => e is OptBinExpr b ? "+-".IndexOf(b.op) == -1 ? 1 : 0 : 2;
        
        ///<summary> Тот же узел, если операнды не изменились, иначе новый </summary>
        OptExprBase With(OptExprBase nl, OptExprBase nr) => nl == l && nr == r ? this : new OptBinExpr(op, nl, nr);
        
        public override object Calc(Dictionary<string, double> nvs, Dictionary<string, string> svs) => Apply(op, l.Calc(nvs, svs), r.Calc(nvs, svs));
        
        public override OptExprBase Optimize()
        {
            OptExprBase nl = l.Optimize(), nr = r.Optimize();
            // For example, 2*3 with two literal children becomes the literal 6.0. GetRes is safe
            // here because literals ignore the variable maps.
            if (nl is IOptLiteralExpr && nr is IOptLiteralExpr) return new OptLiteralExpr(Apply(op, nl.GetRes(), nr.GetRes()));
            return With(nl, nr);
        }
        
        public override bool ReadsVar(string vn) => l.ReadsVar(vn) || r.ReadsVar(vn);
        
        public override OptExprBase ReplaceVars(Func<string, OptExprBase> f)
        {
            OptExprBase nl = l.ReplaceVars(f), nr = r.ReplaceVars(f);
            return With(nl, nr);
        }
        
        public override string ToString()
        {
            int p = Priority(this);
            // The right child is bracketed at equal priority too, because - and / are
            // left-associative. a-(b-c) keeps its brackets, (a-b)-c prints as a-b-c, and a*(b+c)
            // keeps its brackets.
            string Result = (Priority(l) < p ? $"({l})" : $"{l}") + op + (Priority(r) <= p ? $"({r})" : $"{r}");
            return Result;
        }
    }
}
