using System.Linq;
using PABCSystem;
using ExprParser;

namespace StmParser
{
    ///<summary> Добавляет скрипт dir в список скриптов к обработке (если он ещё не был включён) </summary>
    public sealed class DrctFRef : DrctStmBase
    {
        public void InitFields()
        {
            
        }
        
        public static void Create(StmBlock bl, string[] par)
        {
            string s = "";
            foreach (string fl in par.Skip(1))
            {
                s = fl;
                OptExprBase oeb = OptExprWrapper.FromExpr(Expr.FromString(s)).GetMain();
                oeb = oeb.Optimize() as OptExprBase;
                if (!(oeb is IOptLiteralExpr)) throw new ConstExprExpectedException(s, oeb);
                
                bl.scr.ReadFile(null, StmBase.ObjToStr(oeb.GetRes()));
            }
        }

        public DrctFRef() => InitFields();
        
        static DrctFRef()
        {
        }
    }
}
