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
        
        /// <summary>
        /// Each word after the directive name must be a constant expression, and its value as a
        /// string names the file to read. No directive object is kept.
        /// </summary>
        public static void Create(StmBlock bl, string[] par)
        {
            foreach (string fl in par.Skip(1))
            {
                OptExprBase oeb = OptExprWrapper.FromExpr(Expr.FromString(fl)).GetMain();
                oeb = oeb.Optimize();
                if (!(oeb is IOptLiteralExpr)) throw new ConstExprExpectedException(fl, oeb);
                
                bl.scr.ReadFile(null, StmBase.ObjToStr(oeb.GetRes()));
            }
        }

        public DrctFRef() => InitFields();
        
        static DrctFRef()
        {
        }
    }
}
