/*
 * Reads a main file and the files it pulls in, cutting each file into labelled blocks of
 * statements, then optimizes them in place before Execute runs them. Each file starts with a block
 * labelled "#". Every line beginning with # opens a new block chained to the previous one through
 * next. Optimize repeats passes until nothing changes. The passes substitute !SngDef constants,
 * check readonly writes, fold expressions, push constant assignments into later reads, and delete
 * assignments whose value is never read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PABCSystem;
using ExprParser;
using MiscData;

namespace StmParser
{
    ///<summary> Скрипт: блоки главного файла и файлов, на которые он ссылается </summary>
    public class Script
    {
        ///<summary> Настройки выполнения </summary>
        public ExecParams ep;
        public Action<string> otp;
        public Action susp_called;
        /// <summary>
        /// Invoked at the end of Execute when set.
        /// </summary>
        public Action stoped;
        ///<summary> Константы из !SngDef </summary>
        public Dictionary<string, object> SngDefConsts = new Dictionary<string, object>();
        ///<summary> Переменные из !SngDef: только ли для чтения, файл с определением </summary>
        public Dictionary<string, Tuple<bool, string>> SngDefNums = new Dictionary<string, Tuple<bool, string>>();
        /// <summary>
        /// Same layout as SngDefNums, for string variables. SetVar converts values for names in
        /// either map to that map's type.
        /// </summary>
        public Dictionary<string, Tuple<bool, string>> SngDefStrs = new Dictionary<string, Tuple<bool, string>>();
        ///<summary> Все блоки в порядке чтения их меток; первый - блок "#" главного файла </summary>
        public List<StmBlock> blocks = new List<StmBlock>();
        ///<summary> Папка главного файла </summary>
        public string dir;
        
        public Script(string fname, ExecParams ep)
        {
            this.ep = ep;
            // Made absolute so that dir and the block file names compare like with like in
            // ReadFile.
            fname = Path.GetFullPath(fname);
            dir = Path.GetDirectoryName(fname);
            // The main file is read with a null context.
            ReadFile(null, fname);
            Optimize();
        }
        
        ///<summary> Читает файл fname (путь от папки главного файла; #метка в конце не учитывается), если он ещё не прочитан </summary>
        public void ReadFile(object context, string fname)
        {
            // Relative names resolve against the main file's folder. For example, "lib.txt#x"
            // reads lib.txt there, and the label part is dropped.
            fname = Path.GetFullPath(Path.Combine(dir, fname.Split('#')[0]));
            // A file whose path is already among the blocks is not read again.
            if (blocks.Any(b => b.fname == fname)) return;
            var bl = new StmBlock(this, fname, "#");
            blocks.Add(bl);
            foreach (string line in PABCSystem.PABCSystem.ReadAllLines(fname))
            {
                // Carriage returns are stripped and the line is split on spaces. A blank line
                // gives one empty word and is skipped.
                string[] par = ExprParser.ExprParser.SmartSplit(line.Replace("\r", ""));
                if (par[0] == "") continue;
                if (par[0].StartsWith("#"))
                {
                    // A label line closes the current block, and any words after the label on that
                    // line are ignored.
                    bl.next = new StmBlock(this, fname, par[0]);
                    bl = bl.next;
                    blocks.Add(bl);
                    continue;
                }
                StmBase stm = StmBase.Parse(bl, par);
                // Parse can give null for a line that yields no statement, and such lines are
                // dropped.
                if (stm == null) continue;
                stm.bl = bl;
                stm.scr = this;
                bl.stms.Add(stm);
                // PostInit runs only after bl and scr are set and the statement is in its block.
                stm.PostInit();
            }
        }
        
        ///<summary> Выполняет блоки главного файла по порядку </summary>
        public void Execute()
        {
            var ec = new ExecutingContext();
            ec.scr = this;
            // Follows only the next chain from blocks[0], which is the main file's blocks in file
            // order.
            for (ec.bl = blocks[0]; ec.bl != null; ec.bl = ec.bl.next)
                foreach (StmBase stm in ec.bl.stms)
                    foreach (Action<ExecutingContext> a in stm.GetCalc())
                        if (a != null) a(ec);
            stoped?.Invoke();
        }
        
        ///<summary> Ставит opt(s) на место каждого s в блоке b; возвращает true, если что-то изменилось </summary>
        static bool OptimizeBlock(StmBlock b, Func<StmBase, StmBase> opt)
        {
            bool changed = false;
            for (int i = 0; i < b.stms.Count; ++i)
            {
                StmBase stm = opt(b.stms[i]);
                // Reference comparison: optimizers return the same object when nothing changed, so
                // only real rewrites count.
                changed |= stm != b.stms[i];
                b.stms[i] = stm;
            }
            return changed;
        }
        
        ///<summary> Вычисляет константы, подставляет присвоенные константы и убирает ненужные присваивания, пока это что-то меняет </summary>
        public void Optimize()
        {
            // Repeats full passes, because one substitution or removal can enable another fold.
            for (bool changed = true; changed; )
            {
                changed = false;
                foreach (StmBlock b in blocks)
                    foreach (StmBase stm in b.stms)
                    {
                        foreach (var c in SngDefConsts)
                        {
                            // Writing a constant anywhere throws. Reads get the constant's value
                            // put into their wrapper in place, and the statement object stays the
                            // same.
                            if (stm.DoesRewriteVar(c.Key)) throw new CannotOverrideConstException(stm);
                            foreach (OptExprWrapper u in stm.FindVarUsages(c.Key).Where(u => u != null))
                            {
                                u.ReplaceVar(c.Key, c.Value);
                                changed = true;
                            }
                        }
                        // Item1 marks the variable readonly, and writes are then allowed only in
                        // the file named by Item2.
                        foreach (var d in SngDefNums.Concat(SngDefStrs))
                            if (d.Value.Item1 && d.Value.Item2 != b.fname && stm.DoesRewriteVar(d.Key))
                                throw new ScriptException($"Variable {d.Key} is readonly in {b.fname}");
                    }
                
                // nvn and svn start with every !SngDef name, so FinalOptimize keeps those as
                // variables. Along the main chain, any other name read before an assignment adds
                // it to a set is replaced by null.
                HashSet<string> nvn = new HashSet<string>(SngDefNums.Keys), svn = new HashSet<string>(SngDefStrs.Keys), ovn = new HashSet<string>();
                for (StmBlock b = blocks[0]; b != null; b = b.next)
                    changed |= OptimizeBlock(b, stm => stm.FinalOptimize(nvn, svn, ovn));
                // Blocks from other files get fresh empty sets per block and only fold constants,
                // since Optimize does not replace unassigned names.
                foreach (StmBlock b in blocks.Where(b => b.fname != blocks[0].fname))
                {
                    HashSet<string> bnvn = new HashSet<string>(), bsvn = new HashSet<string>();
                    changed |= OptimizeBlock(b, stm => stm.Optimize(bnvn, bsvn));
                }
                
                // ToArray snapshots the assignments because the loop below may remove them from
                // b.stms.
                foreach (StmBlock b in blocks)
                    foreach (ExprStm e in b.stms.OfType<ExprStm>().ToArray())
                    {
                        // !SngDef variables are never propagated or removed.
                        if (SngDefNums.ContainsKey(e.vname) || SngDefStrs.ContainsKey(e.vname)) continue;
                        var usages = new List<Tuple<StmBase, OptExprWrapper>>();
                        bool rewritten = false;
                        // Collects reads from the statements after this assignment, then through
                        // following blocks, stopping at the first statement that rewrites the
                        // variable.
                        for (StmBlock nb = b; nb != null && !rewritten; nb = nb.next)
                            foreach (StmBase stm in nb == b ? b.stms.SkipWhile(new ExprStmFilter { Expression = e }.IsNotExpression).Skip(1) : nb.stms)
                            {
                                // Each usage wrapper is paired with its statement so that its
                                // block can be checked below.
                                usages.AddRange(stm.FindVarUsages(e.vname).Where(u => u != null).Select(new StmExprPair { Statement = stm }.Pair));
                                if (rewritten = stm.DoesRewriteVar(e.vname)) break;
                            }
                        // A constant value is pushed only into reads in the same block. For
                        // example, x=5 then y=x*2 turns y's expression into 5*2, which a later
                        // pass folds to 10.
                        if (e.e.GetMain() is IOptLiteralExpr)
                            foreach (var u in usages.Where(u => u.Item1.bl == b))
                            {
                                u.Item2.ReplaceVar(e.vname, e.e.GetMain().GetRes());
                                changed = true;
                            }
                        // When no collected usage still reads the variable, the assignment goes.
                        // For example, x=5 is removed once every read was replaced, and so is an
                        // assignment with no read before the next rewrite.
                        if (!usages.Any(u => u.Item2.ReadsVar(e.vname)))
                        {
                            b.stms.Remove(e);
                            changed = true;
                        }
                    }
            }
        }
        
        ///<summary> Блоки в порядке чтения: строка "файл#метка", операторы, пустая строка </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (StmBlock b in blocks)
            {
                // dir.Length + 1 also cuts the separator, so dir/a.txt with label #x prints as
                // a.txt#x.
                sb.Append(b.fname.Substring(dir.Length + 1) + b.lbl + "\n");
                foreach (StmBase stm in b.stms) sb.Append(stm + "\n");
                sb.Append("\n");
            }
            string Result = sb.ToString();
            return Result;
        }
    }
}
