using System;
using System.IO;
using System.Collections.Generic;
using PABCSystem;
using ExprParser;

namespace StmParser
{
    ///<summary> Приостанавливает выполнение программы </summary>
    public sealed class OperSleep : OperStmBase
    {
        ///<summary> Время остановки </summary>
        public InputNValue Duration;
        
        public void InitFields()
        {
            
        }
        
        internal void Calc(ExecutingContext ec)
        {
            // NumToInt throws outside the int range and truncates toward zero: 2.7 gives 2, and
            // -0.5 gives 0, which is accepted.
            int ms = NumToInt(null, Duration.res);
            // Negative lengths are rejected at run time with this script's context.
            if (ms < 0) throw new InvalidSleepLengthException(ec.scr, ms);
            PABCSystem.PABCSystem.Sleep(ms);
        }
        
        public OperSleep(StmBlock sb, string[] par)
        {
            InitFields();
            if (par.Length < 2) throw new InsufficientStmParamCount(sb.scr, 2, par);
            // par[1] is the duration expression in milliseconds.
            Duration = new DInputNValue(par[1]);
        }
        
        public OperSleep(InputNValue l, StmBlock bl)
        {
            InitFields();
            this.Duration = l;
            this.bl = bl;
            this.scr = bl.scr;
        }
        
        /// <summary> Упрощает выражение, заменяя константы на непосредственные значения </summary>
        public StmBase Simplify(InputNValue nl)
        {
            
            // sleep 5 or sleep 25+2*3+1 == sleep 32
            if (nl is SInputNValue)
            {
                // A constant duration is checked here at optimize time, so a negative constant
                // fails before execution. No script context is passed.
                int ms = NumToInt(null, nl.res);
                if (ms < 0) throw new InvalidSleepLengthException(null, ms);
                return new OperConstSleep(ms, bl);
            }
            else if (nl == Duration) return this;
            else return new OperSleep(nl, bl);
        }
        
        /// <summary> Оптимизирует StmBase, вычисляя все константные выражения </summary>
        public override StmBase Optimize(HashSet<string> nvn, HashSet<string> svn)
        {
            return Simplify(Duration.Optimize(nvn, svn));
        }
        
        /// <summary> Оптимизирует StmBase, вычисляя все константные выражения </summary>
        public override StmBase FinalOptimize(HashSet<string> nvn, HashSet<string> svn, HashSet<string> ovn)
        {
            return Simplify(Duration.FinalOptimize(nvn, svn, ovn));
        }
        
        /// <summary> Возвращает все подвыражения в StmBase, которые могут вызывать ошибку при изменении vn </summary>
        public override OptExprWrapper[] FindVarUsages(string vn)
        {
            return new OptExprWrapper[] { Duration.FindVarUsages(vn) };
        }
        
        public override void Save(BinaryWriter bw)
        {
            base.Save(bw);
            bw.Write((byte)6);
            // Group 6, type 1; the Duration expression follows.
            bw.Write((byte)1);
            Duration.Save(bw);
        }
        
        /// <summary> Загружает StmBase из уже созданного потока </summary>
        public static OperStmBase Load(BinaryReader br)
        {
            OperSleep s = new OperSleep();
            
            s.Duration = InputNValue.Load(br);
            
            return s;
        }
        
        /// <summary>
        /// Возвращает основную часть вычислений выражения
        /// Любую возвращённую функцию можно вызвать произвольное количество раз
        /// </summary>
        public override IEnumerable<Action<ExecutingContext>> GetCalc()
        {
            // Duration must be calculated before Calc reads Duration.res.
            return new Action<ExecutingContext>[] { Duration.GetCalc(), Calc };
        }
        
        /// <summary> Возвращает строковую форму выражения без отступов </summary>
        public override string ToString()
        {
            string Result = String.Format("Sleep {0}", Duration);
            return Result;
        }
        
        protected internal OperSleep() => InitFields();
        
        static OperSleep()
        {
        }
    }
}
