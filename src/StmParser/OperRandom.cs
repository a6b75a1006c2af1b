using System;
using System.IO;
using System.Collections.Generic;
using PABCSystem;
using ExprParser;

namespace StmParser
{
    ///<summary> Случайное число на [0; 1) </summary>
    public sealed class OperRandom : OperStmBase
    {
        /// <summary>Имя переменной, в которую нужно поместить случайное число [0; 1)</summary>
        public string vname;
        
        public void InitFields()
        {
            // Null or empty becomes "", so vname is never null after construction.
            if (string.IsNullOrEmpty(vname)) vname = "";
        }
        
        internal void Calc(ExecutingContext ec)
        {
            ec.SetVar(vname, PABCSystem.PABCSystem.Random());
        }
        
        public OperRandom(StmBlock sb, string[] par)
        {
            InitFields();
            if (par.Length < 2) throw new InsufficientStmParamCount(sb.scr, 2, par);
            // Names are stored lowercase. DoesRewriteVar compares exactly, so a name given in
            // another case must be lowercased to match.
            vname = par[1].ToLower();
        }
        
        /// <summary> Упрощает выражение, заменяя константы на непосредственные значения </summary>
        public StmBase Simplify(HashSet<string> nvn, HashSet<string> svn, HashSet<string> ovn)
        {
            // After this statement vname holds a number. It joins nvn and leaves svn, and it is
            // removed from ovn when that set is given.
            nvn.Add(vname);
            svn.Remove(vname);
            if (ovn != null) ovn.Remove(vname);
            // This always returns the same instance, so it never counts as a change in
            // Script.OptimizeBlock.
            return this;
        }
        
        /// <summary> Оптимизирует StmBase, вычисляя все константные выражения </summary>
        public override StmBase Optimize(HashSet<string> nvn, HashSet<string> svn)
        {
            return Simplify(nvn, svn, null);
        }
        
        /// <summary> Оптимизирует StmBase, вычисляя все константные выражения </summary>
        public override StmBase FinalOptimize(HashSet<string> nvn, HashSet<string> svn, HashSet<string> ovn)
        {
            return Simplify(nvn, svn, ovn);
        }
        
        /// <summary> Проверяет, присваивает ли StmBase что-то переменной vn </summary>
        public override bool DoesRewriteVar(string vn)
        {
            // Exact, case-sensitive comparison with the stored lowercase name.
            return vname == vn;
        }
        
        public override void Save(BinaryWriter bw)
        {
            base.Save(bw);
            bw.Write((byte)6);
            // Group 6, type 2, followed by the variable name.
            bw.Write((byte)2);
            bw.Write(vname);
        }
        
        /// <summary> Загружает StmBase из уже созданного потока </summary>
        public static OperStmBase Load(BinaryReader br)
        {
            OperRandom s = new OperRandom();
            
            s.vname = br.ReadString();
            
            return s;
        }
        
        /// <summary>
        /// Возвращает основную часть вычислений выражения
        /// Любую возвращённую функцию можно вызвать произвольное количество раз
        /// </summary>
        public override IEnumerable<Action<ExecutingContext>> GetCalc()
        {
            return new Action<ExecutingContext>[] { Calc };
        }
        
        /// <summary> Возвращает строковую форму выражения без отступов </summary>
        public override string ToString()
        {
            string Result = String.Format("Random {0} //Const", vname);
            return Result;
        }
        
        protected internal OperRandom() => InitFields();
        
        static OperRandom()
        {
        }
    }
}
