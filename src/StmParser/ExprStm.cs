/*
 * An assignment statement: at run time it evaluates its expression against the context's variables
 * and stores the result through SetVar. During optimization, Simplify records in the caller's sets
 * whether the target now holds a known number, a string or something else. Statements later in the
 * same pass use those sets to decide which names still count as assigned. It saves as its name and
 * expression text, and Load rebuilds it by parsing name=expr again.
 */
using System;
using System.IO;
using System.Collections.Generic;
using ExprParser;

namespace StmParser
{
    ///<summary> Присваивает переменной vname значение выражения e </summary>
    public sealed class ExprStm : StmBase
    {
        ///<summary> Имя переменной в нижнем регистре </summary>
        public string vname;
        ///<summary> Присваиваемое выражение </summary>
        public OptExprWrapper e;
        
        internal void Calc(ExecutingContext ec)
        {
            ec.SetVar(vname, e.Calc(ec.nvs, ec.svs));
        }
        
        ///<summary> Создаёт присваивание из слова вида name=expr </summary>
        public ExprStm(string s)
        {
            // Splits at the first '=', so a=b=c assigns the text b=c to a. A word without '='
            // gives p = -1, and Remove throws.
            int p = s.IndexOf('=');
            // Lowercased, so A=1 and a=1 write the same variable.
            vname = s.Remove(p).ToLower();
            e = OptExprWrapper.FromExpr(Expr.FromString(s.Substring(p + 1)));
        }
        
        public ExprStm(string vname, OptExprWrapper e, StmBlock bl)
        {
            this.vname = vname;
            this.e = e;
            this.bl = bl;
            this.scr = bl.scr;
        }
        
        /// <summary> Запоминает, что vname хранит после присваивания: число (nvn), строку (svn) или что-то другое (ovn) </summary>
        public StmBase Simplify(OptExprWrapper ne, HashSet<string> nvn, HashSet<string> svn, HashSet<string> ovn)
        {
            // The previous classification of vname is dropped first. Optimize passes a null ovn,
            // so in that pass non-literal results are not tracked.
            nvn.Remove(vname);
            svn.Remove(vname);
            if (ovn != null) ovn.Remove(vname);
            // Only a literal counts as a known value. A non-literal becomes null and so lands in
            // ovn.
            object val = ne.GetMain() is IOptLiteralExpr ? ne.GetMain().GetRes() : null;
            (val is double ? nvn : val is string ? svn : ovn)?.Add(vname);
            // Returning this for an unchanged wrapper is how Script.OptimizeBlock sees that
            // nothing changed.
            return ne == e ? this : new ExprStm(vname, ne, bl);
        }
        
        public override StmBase Optimize(HashSet<string> nvn, HashSet<string> svn) => Simplify(e.Optimize(nvn, svn), nvn, svn, null);
        
        public override StmBase FinalOptimize(HashSet<string> nvn, HashSet<string> svn, HashSet<string> ovn) => Simplify(e.FinalOptimize(nvn, svn, ovn), nvn, svn, ovn);
        
        /// <summary>
        /// Always a one-element array, whose element is null when e does not read vn. Callers
        /// filter out the nulls.
        /// </summary>
        public override OptExprWrapper[] FindVarUsages(string vn) => new OptExprWrapper[] { e.ReadsVar(vn) ? e : null };
        
        public override bool DoesRewriteVar(string vn) => vname == vn;
        
        public override void Save(BinaryWriter bw)
        {
            bw.Write((byte)0);
            bw.Write(vname);
            bw.Write(e.ToString());
        }
        
        /// <summary> Загружает присваивание из уже созданного потока </summary>
        public static new ExprStm Load(BinaryReader br) => new ExprStm(br.ReadString() + "=" + br.ReadString());
        
        public override IEnumerable<Action<ExecutingContext>> GetCalc() => new Action<ExecutingContext>[] { Calc };
        
        public override string ToString()
        {
            string Result = $"{vname}={e}";
            return Result;
        }
    }
}
