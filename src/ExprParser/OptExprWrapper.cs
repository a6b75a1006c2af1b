using System.Collections.Generic;

namespace ExprParser
{
    ///<summary> Выражение, которое хранит оператор; корень можно заменить на месте </summary>
    public class OptExprWrapper
    {
        OptExprBase main;
        
        public static OptExprWrapper FromExpr(Expr e) => new OptExprWrapper { main = e.main };
        
        public OptExprBase GetMain() => main;
        
        ///<summary> Та же обёртка, если main не изменился, иначе новая </summary>
        OptExprWrapper With(OptExprBase m) => m == main ? this : new OptExprWrapper { main = m };
        
        ///<summary> Сворачивает константы </summary>
        public OptExprWrapper Optimize(HashSet<string> nvn, HashSet<string> svn) => With(main.Optimize());
        
        ///<summary> Сворачивает константы, ставя null на место переменных, которым ещё ничего не присвоено </summary>
        public OptExprWrapper FinalOptimize(HashSet<string> nvn, HashSet<string> svn, HashSet<string> ovn)
        {
            // f returns null for variables in any of the sets, which keeps them. Every other
            // variable becomes the null literal before folding.
            return With(main.ReplaceVars(vn => nvn.Contains(vn) || svn.Contains(vn) || ovn.Contains(vn) ? null : new OptLiteralExpr(null)).Optimize());
        }
        
        public object Calc(Dictionary<string, double> nvs, Dictionary<string, string> svs) => main.Calc(nvs, svs);
        
        public bool ReadsVar(string vn) => main.ReadsVar(vn);
        
        ///<summary> Ставит константу val на место переменной vn в этой же обёртке </summary>
        public void ReplaceVar(string vn, object val)
        {
            // Unlike Optimize, this changes main in place, so every holder of this wrapper sees
            // the constant.
            main = main.ReplaceVars(n => n == vn ? new OptLiteralExpr(val) : null);
        }
        
        public override string ToString()
        {
            string Result = main.ToString();
            return Result;
        }
    }
}
