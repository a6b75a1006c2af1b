using System;
using System.IO;
using System.Collections.Generic;
using PABCSystem;
using ExprParser;

namespace StmParser
{
    ///<summary> Выводит практически любую константу </summary>
    public sealed class OperConstOutput : OperStmBase
    {
        ///<summary> Значение для вывода </summary>
        public string Text;
        
        /// <summary>
        /// Null or empty becomes "", so Text is never null after this runs.
        /// </summary>
        public void InitText()
        {
            if (string.IsNullOrEmpty(Text)) Text = "";
        }
        
        internal void Calc(ExecutingContext ec)
        {
            
            // A script without an output handler runs the statement silently.
            Action<string> handler = ec.scr.otp;
            if (handler != null) handler(Text);
        }
        
        public OperConstOutput(string otp, StmBlock bl)
        {
            // InitText runs before the assignment, so it cannot replace a null otp.
            InitText();
            this.Text = otp;
            this.bl = bl;
            this.scr = bl.scr;
        }
        
        public override void Save(BinaryWriter bw)
        {
            base.Save(bw);
            // Group 6, type 131 must match the case in OperStmBase.Load; base.Save has already
            // written kind byte 1.
            bw.Write((byte)6);
            bw.Write((byte)131);
            bw.Write(Text);
        }
        
        /// <summary> Загружает StmBase из уже созданного потока </summary>
        public static OperStmBase Load(BinaryReader br)
        {
            // OperStmBase.Load has already consumed the kind, group and type bytes, so only Text
            // remains in the stream.
            OperConstOutput s = new OperConstOutput();
            
            s.Text = br.ReadString();
            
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
            string Result = String.Format("Output \"{0}\" //Const", Text);
            return Result;
        }
        
        protected internal OperConstOutput() => InitText();
        
        static OperConstOutput()
        {
        }
    }
}
