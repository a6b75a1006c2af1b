using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ExprParser;

namespace StmParser
{
    ///<summary> Оператор, присваивание или директива скрипта </summary>
    public abstract class StmBase
    {
        ///<summary> Блок, в котором стоит StmBase </summary>
        public StmBlock bl;
        ///<summary> Скрипт, которому принадлежит StmBase </summary>
        public Script scr;
        
        ///<summary> Инвариантный формат чисел </summary>
        public static NumberFormatInfo nfi = NumberFormatInfo.InvariantInfo;
        
        ///<summary> Значение как текст: null - "", число - в инвариантной форме </summary>
        public static string ObjToStr(object o) => o is double d ? d.ToString(nfi) : (string)o ?? "";
        
        ///<summary> Значение как число: null - 0, строка - её число в инвариантной форме </summary>
        public static double ObjToNum(object o) => o is string s ? double.Parse(s, nfi) : o is double d ? d : 0;
        
        ///<summary> Целая часть числа </summary>
        public static int NumToInt(object context, double d)
        {
            // The negated test also rejects NaN, since every comparison with NaN is false. For
            // example, 3e9 throws.
            if (!(d >= int.MinValue && d <= int.MaxValue)) throw new ScriptException($"{d.ToString(nfi)} is not an int");
            // The cast truncates toward zero: 2.9 gives 2, and -2.9 gives -2.
            return (int)d;
        }
        
        ///<summary> Создаёт StmBase из слов строки скрипта; для !FRef возвращает null </summary>
        public static StmBase Parse(StmBlock bl, string[] par)
        {
            // Keywords are matched case-insensitively.
            switch (par[0].ToLower())
            {
                case "!sngdef": return new DirectiveSingleDefinition(bl, par);
                // !FRef yields no statement; ReadFile skips the null.
                case "!fref": DrctFRef.Create(bl, par); return null;
                case "output": return new OperOutput(bl, par);
                case "sleep": return new OperSleep(bl, par);
                case "random": return new OperRandom(bl, par);
            }
            // Any other word that contains "=" and does not start with "!" is an assignment, e.g.
            // "x=1". Unknown directives throw.
            if (!par[0].StartsWith("!") && par[0].Contains("=")) return new ExprStm(par[0]);
            throw new ScriptException($"Unknown operator or directive {par[0]}");
        }
        
        /// <summary> Оптимизирует StmBase, вычисляя все константные выражения </summary>
        public virtual StmBase Optimize(HashSet<string> nvn, HashSet<string> svn) => this;
        
        /// <summary> Оптимизирует StmBase, ставя null на место переменных, которым ещё ничего не присвоено </summary>
        public virtual StmBase FinalOptimize(HashSet<string> nvn, HashSet<string> svn, HashSet<string> ovn) => Optimize(nvn, svn);
        
        /// <summary> Возвращает все подвыражения в StmBase, которые могут вызывать ошибку при изменении vn </summary>
        public virtual OptExprWrapper[] FindVarUsages(string vn) => new OptExprWrapper[0];
        
        /// <summary> Проверяет, присваивает ли StmBase что-то переменной vn </summary>
        public virtual bool DoesRewriteVar(string vn) => false;
        
        /// <summary> Возвращает основную часть вычислений выражения </summary>
        public virtual IEnumerable<Action<ExecutingContext>> GetCalc() => new Action<ExecutingContext>[0];
        
        /// <summary>
        /// The default writes nothing. StmBase.Load expects a kind byte first: 0 expression, 1
        /// operator, 2 directive.
        /// </summary>
        public virtual void Save(BinaryWriter bw)
        {
        }
        
        /// <summary> Вызывается, когда StmBase уже добавлен в блок </summary>
        public virtual void PostInit()
        {
        }
        
        /// <summary> Загружает StmBase из уже созданного потока </summary>
        public static StmBase Load(BinaryReader br)
        {
            switch (br.ReadByte())
            {
                case 0: return ExprStm.Load(br);
                case 1: return OperStmBase.Load(br);
                case 2: return DrctStmBase.Load(br);
            }
            throw new ScriptException("Unknown statement kind");
        }
    }
}
