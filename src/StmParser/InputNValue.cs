using System;
using System.IO;
using System.Collections.Generic;
using ExprParser;

namespace StmParser
{
    ///<summary> Число, которое оператор получает при выполнении </summary>
    public abstract class InputNValue
    {
        ///<summary> Последнее вычисленное значение </summary>
        public double res;
        
        /// <summary> Вычисляет константные выражения; возвращает this, если ничего не изменилось </summary>
        public virtual InputNValue Optimize(HashSet<string> nvn, HashSet<string> svn) => this;
        
        /// <summary> То же, что Optimize, и ставит null на место переменных, которым ещё ничего не присвоено </summary>
        public virtual InputNValue FinalOptimize(HashSet<string> nvn, HashSet<string> svn, HashSet<string> ovn) => this;
        
        /// <summary> Выражение, если оно читает vn, иначе null </summary>
        public virtual OptExprWrapper FindVarUsages(string vn) => null;
        
        /// <summary> Вычисление res; null, если res постоянно </summary>
        public virtual Action<ExecutingContext> GetCalc() => null;
        
        /// <summary>
        /// Writes a tag byte (1 constant, 2 expression) and then the value.
        /// </summary>
        public abstract void Save(BinaryWriter bw);
        
        /// <summary> Загружает значение из уже созданного потока </summary>
        public static InputNValue Load(BinaryReader br)
        {
            // Any tag other than 1 is read as expression text.
            if (br.ReadByte() == 1) return new SInputNValue(br.ReadDouble());
            return new DInputNValue(br.ReadString());
        }
    }
    
    ///<summary> Постоянное число </summary>
    public sealed class SInputNValue : InputNValue
    {
        public SInputNValue(double res)
        {
            this.res = res;
        }
        
        public override void Save(BinaryWriter bw)
        {
            bw.Write((byte)1);
            bw.Write(res);
        }
        
        public override string ToString()
        {
            // Uses the literal's round-trip format, so the text parses back to the same number.
            string Result = new OptLiteralExpr(res).ToString();
            return Result;
        }
    }
    
    ///<summary> Значение выражения как число </summary>
    public sealed class DInputNValue : InputNValue
    {
        public OptExprWrapper e;
        
        public DInputNValue(string s) : this(OptExprWrapper.FromExpr(Expr.FromString(s)))
        {
        }
        
        public DInputNValue(OptExprWrapper e)
        {
            this.e = e;
        }
        
        /// <summary> Значение с выражением ne: константа становится SInputNValue </summary>
        public InputNValue Simplify(OptExprWrapper ne)
        {
            // Any constant becomes a number through ObjToNum, including a string or null constant.
            // The result needs no calculation.
            if (ne.GetMain() is IOptLiteralExpr) return new SInputNValue(StmBase.ObjToNum(ne.GetMain().GetRes()));
            // Keeps this when the wrapper is unchanged, so callers can compare with ==.
            return ne == e ? this : new DInputNValue(ne);
        }
        
        public override InputNValue Optimize(HashSet<string> nvn, HashSet<string> svn) => Simplify(e.Optimize(nvn, svn));
        
        public override InputNValue FinalOptimize(HashSet<string> nvn, HashSet<string> svn, HashSet<string> ovn) => Simplify(e.FinalOptimize(nvn, svn, ovn));
        
        public override OptExprWrapper FindVarUsages(string vn) => e.ReadsVar(vn) ? e : null;
        
        /// <summary>
        /// res is 0 until this action first runs, and after that it holds the latest value.
        /// </summary>
        public override Action<ExecutingContext> GetCalc() => ec => res = StmBase.ObjToNum(e.Calc(ec.nvs, ec.svs));
        
        public override void Save(BinaryWriter bw)
        {
            bw.Write((byte)2);
            // Saved as text, which Load parses back through Expr.FromString.
            bw.Write(e.ToString());
        }
        
        public override string ToString()
        {
            string Result = e.ToString();
            return Result;
        }
    }
}
