using System.Collections.Generic;

namespace StmParser
{
    ///<summary> Операторы от метки до следующей метки того же файла </summary>
    public class StmBlock
    {
        /// <summary>
        /// Statements are kept in file order; Script.Optimize replaces and removes entries in
        /// place.
        /// </summary>
        public List<StmBase> stms = new List<StmBase>();
        ///<summary> Следующий блок того же файла или null </summary>
        public StmBlock next;
        ///<summary> Полный путь файла </summary>
        public string fname;
        ///<summary> Метка: "#" у первого блока файла </summary>
        public string lbl;
        /// <summary>
        /// The owning script, copied into statements built by the Simplify methods.
        /// </summary>
        public Script scr;
        
        public StmBlock(Script scr, string fname, string lbl)
        {
            this.scr = scr;
            this.fname = fname;
            this.lbl = lbl;
        }
    }
}
