using System;
using System.IO;
using System.Collections.Generic;
using PABCSystem;
using ExprParser;

namespace StmParser
{
    ///<summary> Выводит пользователю значение выражения </summary>
    public sealed class OperOutput : OperStmBase
    {
        ///<summary> Выводимое значение </summary>
        public InputSValue Source;
        
        public void InitFields()
        {
            
        }
        
        internal void Calc(ExecutingContext ec)
        {
            
            Action<string> handler = ec.scr.otp;
            if (handler != null) handler(Source.res);
        }
        
        public OperOutput(StmBlock sb, string[] par)
        {
            InitFields();
            // par[0] is the keyword and par[1] the expression, so fewer than two words throws.
            if (par.Length < 2) throw new InsufficientStmParamCount(sb.scr, 2, par);
            
            // This constructor leaves bl and scr unset; Script.ReadFile assigns them after Parse
            // returns.
            this.Source = new DInputSValue(par[1]);
        }
        
        public OperOutput(InputSValue otp, StmBlock bl)
        {
            InitFields();
            this.Source = otp;
            this.bl = bl;
            this.scr = bl.scr;
        }
        
        /// <summary> Упрощает выражение, заменяя константы на непосредственные значения </summary>
        public StmBase Simplify(InputSValue notp)
        {
            
            // A constant result becomes OperConstOutput. An unchanged Source returns this same
            // instance, so the reference check in Script.OptimizeBlock sees no change and the
            // optimize loop can stop.
            if (notp is SInputSValue) return new OperConstOutput(notp.res, bl);
            else if (notp == Source) return this;
            else return new OperOutput(notp, bl);
        }
        
        /// <summary> Оптимизирует StmBase, вычисляя все константные выражения </summary>
        public override StmBase Optimize(HashSet<string> nvn, HashSet<string> svn)
        {
            return Simplify(Source.Optimize(nvn, svn));
        }
        
        /// <summary> Оптимизирует StmBase, вычисляя все константные выражения </summary>
        public override StmBase FinalOptimize(HashSet<string> nvn, HashSet<string> svn, HashSet<string> ovn)
        {
            return Simplify(Source.FinalOptimize(nvn, svn, ovn));
        }
        
        /// <summary> Возвращает все подвыражения в StmBase, которые могут вызывать ошибку при изменении vn </summary>
        public override OptExprWrapper[] FindVarUsages(string vn)
        {
            // The single wrapper may be null; callers in Script filter null entries out.
            return new OptExprWrapper[] { Source.FindVarUsages(vn) };
        }
        
        public override void Save(BinaryWriter bw)
        {
            base.Save(bw);
            bw.Write((byte)6);
            // Group 6, type 3; the Source expression follows in its own format.
            bw.Write((byte)3);
            Source.Save(bw);
        }
        
        /// <summary> Загружает StmBase из уже созданного потока </summary>
        public static OperStmBase Load(BinaryReader br)
        {
            OperOutput s = new OperOutput();
            
            s.Source = InputSValue.Load(br);
            
            return s;
        }
        
        /// <summary>
        /// Возвращает основную часть вычислений выражения
        /// Любую возвращённую функцию можно вызвать произвольное количество раз
        /// </summary>
        public override IEnumerable<Action<ExecutingContext>> GetCalc()
        {
            // Source's calculation must run before Calc so that Source.res holds this run's value
            // when it is output.
            return new Action<ExecutingContext>[] { Source.GetCalc(), Calc };
        }
        
        /// <summary> Возвращает строковую форму выражения без отступов </summary>
        public override string ToString()
        {
            string Result = String.Format("Output {0}", Source);
            return Result;
        }
        
        protected internal OperOutput() => InitFields();
        
        static OperOutput()
        {
        }
    }
}
