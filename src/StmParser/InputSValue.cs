using System;
using System.IO;
using System.Collections.Generic;
using ExprParser;

namespace StmParser
{
    ///<summary> Строка, которую оператор получает при выполнении </summary>
    public abstract class InputSValue
    {
        ///<summary> Последнее вычисленное значение </summary>
        public string res;
        
        /// <summary> Вычисляет константные выражения; возвращает this, если ничего не изменилось </summary>
        public virtual InputSValue Optimize(HashSet<string> nvn, HashSet<string> svn) => this;
        
        /// <summary> То же, что Optimize, и ставит null на место переменных, которым ещё ничего не присвоено </summary>
        public virtual InputSValue FinalOptimize(HashSet<string> nvn, HashSet<string> svn, HashSet<string> ovn) => this;
        
        /// <summary> Выражение, если оно читает vn, иначе null </summary>
        public virtual OptExprWrapper FindVarUsages(string vn) => null;
        
        /// <summary> Вычисление res; null, если res постоянно </summary>
        public virtual Action<ExecutingContext> GetCalc() => null;
        
        /// <summary>
        /// Writes a tag byte (1 constant, 2 expression) and then the string.
        /// </summary>
        public abstract void Save(BinaryWriter bw);
        
        /// <summary> Загружает значение из уже созданного потока </summary>
        public static InputSValue Load(BinaryReader br)
        {
            // Any tag other than 1 is read as expression text.
            if (br.ReadByte() == 1) return new SInputSValue(br.ReadString());
            return new DInputSValue(br.ReadString());
        }
    }
    
    ///<summary> Постоянная строка </summary>
    public sealed class SInputSValue : InputSValue
    {
        public SInputSValue(string res)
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
            // Quotes and escapes the string the way the parser expects, so the text reads back as
            // the same string. A null prints as null.
            string Result = new OptLiteralExpr(res).ToString();
            return Result;
        }
    }
    
    ///<summary> Значение выражения как строка </summary>
    public sealed class DInputSValue : InputSValue
    {
        public OptExprWrapper e;
        
        public DInputSValue(string s) : this(OptExprWrapper.FromExpr(Expr.FromString(s)))
        {
        }
        
        public DInputSValue(OptExprWrapper e)
        {
            this.e = e;
        }
        
        /// <summary> Значение с выражением ne: константа становится SInputSValue </summary>
        public InputSValue Simplify(OptExprWrapper ne)
        {
            // Any constant becomes a string through ObjToStr, including a number or null constant.
            // The result needs no calculation.
            if (ne.GetMain() is IOptLiteralExpr) return new SInputSValue(StmBase.ObjToStr(ne.GetMain().GetRes()));
            // Keeps this when the wrapper is unchanged, so callers can compare with ==.
            return ne == e ? this : new DInputSValue(ne);
        }
        
        public override InputSValue Optimize(HashSet<string> nvn, HashSet<string> svn) => Simplify(e.Optimize(nvn, svn));
        
        public override InputSValue FinalOptimize(HashSet<string> nvn, HashSet<string> svn, HashSet<string> ovn) => Simplify(e.FinalOptimize(nvn, svn, ovn));
        
        public override OptExprWrapper FindVarUsages(string vn) => e.ReadsVar(vn) ? e : null;
        
        /// <summary>
        /// res is null until this action first runs, and after that it holds the latest value.
        /// </summary>
        public override Action<ExecutingContext> GetCalc() => ec => res = StmBase.ObjToStr(e.Calc(ec.nvs, ec.svs));
        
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
