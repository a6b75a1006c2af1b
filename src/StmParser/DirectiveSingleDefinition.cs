/*
 * Parses a "!SngDef" directive of the form name=Num|Str with an optional ":readonly" or
 * ":const=expr" suffix, and registers it in one of the script's three single-definition tables.
 * The constructor only parses. For const it evaluates the expression at parse time and requires a
 * literal result. Registration waits until PostInit calls SetForScript, which refuses to redefine
 * a const or to give one name both types. Save writes base data and two tag bytes before the
 * fields. Load starts reading at the name, so whatever comes before it must already have been
 * consumed by the caller.
 */
using System;
using System.IO;
using System.Collections.Generic;
using PABCSystem;
using ExprParser;

namespace StmParser
{
    ///<summary> Инициализирует переменную vname значением val </summary>
    public sealed class DirectiveSingleDefinition : DrctStmBase
    {
        ///<summary> Настроенное имя переменной </summary>
        public string vname;
        ///<summary> Тип переменной - String или Number </summary>
        public bool IsNum;
        ///<summary> Значение переменной. Если Access = VarAccess.InitOnly, то она недоступна для изменения </summary>
        public object val;
        ///<summary> Тип доступа к переменной </summary>
        public VarAccessT Access;
        
        public void InitFields()
        {
            // Replaces a null name with "" so vname is a string even before the constructor parses
            // one, or when Load builds an empty instance.
            if (string.IsNullOrEmpty(vname)) vname = "";
        }
        
        public void SetForScript()
        {
            // A const may not take a name that is already in any of the three tables, so it can
            // neither shadow an earlier Num or Str definition nor repeat a const.
            if (Access == VarAccessT.init_only)
            {
                if (scr.SngDefConsts.ContainsKey(vname) || scr.SngDefNums.ContainsKey(vname) || scr.SngDefStrs.ContainsKey(vname))
                    throw new CannotOverrideConstException(null);
                
                scr.SngDefConsts[vname] = val;
            }
            else
            {
                // A plain or readonly definition can never replace a const, but repeating the same
                // name with the same type just overwrites the entry.
                if (scr.SngDefConsts.ContainsKey(vname)) throw new CannotOverrideConstException(null);
                
                // For example, "x=Num" after "x=Str" finds x in SngDefStrs and throws. The stored
                // tuple records whether the variable is read-only and the fname of bl.
                if ((IsNum ? scr.SngDefStrs : scr.SngDefNums).ContainsKey(vname)) throw new ConflictingVarTypesException(null);
                
                (IsNum ? scr.SngDefNums : scr.SngDefStrs)[vname] = Tuple.Create(Access == VarAccessT.read_only, bl.fname);
            }
        }

        public DirectiveSingleDefinition(StmBlock bl, string[] par)
        {
            InitFields();
            // par[1] carries the whole definition, so at least two parameters are needed.
            if (par.Length < 2) throw new InsufficientStmParamCount(scr, 2, par);
            
            // Splits off the access part into at most two pieces: "X=Num:const=2+3" gives
            // ["X=Num", "const=2+3"].
            string[] nstp = ExprParser.ExprParser.SmartSplit(par[1], ":", 2);
            // From the example this gives ["X", "Num"]. Names are stored lower-cased, so lookups
            // in the script tables ignore case.
            string[] pnt = ExprParser.ExprParser.SmartSplit(nstp[0], "=", 2);
            vname = pnt[0].ToLower();
            
            // The type word is compared case-insensitively, so "NUM" and "num" are both accepted.
            if (pnt[1].ToLower() == "num") IsNum = true;
            else if (pnt[1].ToLower() == "str") IsNum = false;
            else throw new InvalidVarTypeException(null, pnt[1]);
            
            // val stays null unless the const branch below sets it.
            val = null;
            
            // With no ":" part the variable has no access restriction.
            if (nstp.Length == 1) Access = VarAccessT.none;
            else if (nstp[1].ToLower() == "readonly") Access = VarAccessT.read_only;
            else if (nstp[1].ToLower().StartsWith("const"))
            {
                // Re-splits the access part: "const=2+3" gives ["const", "2+3"].
                nstp = ExprParser.ExprParser.SmartSplit(nstp[1], "=", 2);
                // StartsWith("const") also lets through words like "constant", so the exact first
                // piece is checked here.
                if (nstp[0].ToLower() != "const")
                    throw new InvalidUseOfConstDefException(null);
                
                // A bare "const" with no "=value" is rejected.
                if (nstp.Length != 2)
                    throw new InvalidUseOfConstDefException(null);
                
                Expr e = Expr.FromString(nstp[1]);
                OptExprWrapper oew = OptExprWrapper.FromExpr(e);
                // The expression is optimized with empty variable sets, so no variable is known
                // and only expressions built from literals can fold to a literal.
                OptExprBase oeb = oew.Optimize(new HashSet<string>(), new HashSet<string>()).GetMain();
                
                if (!(oeb is IOptLiteralExpr)) throw new ConstExprExpectedException(nstp[1], oeb);
                
                val = oeb.GetRes();
                // The value's runtime type decides IsNum and overrides the declared type, so
                // "x=Str:const=5" ends up numeric.
                IsNum = val is double;
                Access = VarAccessT.init_only;
            }
            else throw new InvalidVarAccessTypeException(null, nstp[1]);
        }
        
        public override void PostInit()
        {
            // Registration happens here, not in the constructor.
            SetForScript();
        }
        
        public override void Save(BinaryWriter bw)
        {
            base.Save(bw);
            bw.Write((byte)1);
            bw.Write((byte)1);
            bw.Write(vname);
            // The value tag is 1 for a double, 2 for a string and 0 for null (non-const). Load
            // maps these same three tags back.
            if (val is double d)
            {
                bw.Write((byte)1);
                bw.Write(d);
            }
            else if (val is string s)
            {
                bw.Write((byte)2);
                bw.Write(s);
            }
            else
            {
                bw.Write((byte)0);
            }
            bw.Write((byte)Access);
            bw.Write(IsNum);
        }
        
        /// <summary> Загружает StmBase из уже созданного потока </summary>
        public static DrctStmBase Load(BinaryReader br)
        {
            // The parameterless constructor sets neither bl nor scr.
            DirectiveSingleDefinition s = new DirectiveSingleDefinition();
            
            s.vname = br.ReadString();
            switch (br.ReadByte())
            {
                case 0: s.val = null; break;
                case 1: s.val = br.ReadDouble(); break;
                case 2: s.val = br.ReadString(); break;
                default: throw new InvalidSngDefValTException(null);
            }
            switch (br.ReadByte())
            {
                case 0: s.Access = VarAccessT.none; break;
                case 1: s.Access = VarAccessT.read_only; break;
                case 2: s.Access = VarAccessT.init_only; break;
                default: throw new InvalidSngDefAccessTException(null);
            }
            s.IsNum = br.ReadBoolean();
            
            return s;
        }
        
        /// <summary> Возвращает строковую форму выражения без отступов </summary>
        public override string ToString()
        {
            System.Text.StringBuilder res = new System.Text.StringBuilder();
            res.Append("!SngDef ");
            res.Append(vname);
            res.Append("=");
            // Prints the type back in its canonical casing, "Num" or "Str", whatever case the
            // source used.
            res.Append(!IsNum ? "Str" : "Num");
            if (Access != VarAccessT.none)
            {
                res.Append(":");
                
                switch (Access)
                {
                    case VarAccessT.read_only:
                        res.Append("readonly");
                        break;
                    case VarAccessT.init_only:
                        // Only a const prints its value. A string value is wrapped in quotes, and
                        // a null value prints "null".
                        res.Append("const=");
                        if (val is double valNum) res.Append(valNum.ToString(nfi));
                        else if (val is string valStr) res.Append($"\"{valStr}\"");
                        else res.Append("null");
                        break;
                }
            }
            string Result = res.ToString();
            return Result;
        }
        
        protected internal DirectiveSingleDefinition() => InitFields();
        
        static DirectiveSingleDefinition()
        {
        }
    }
}
