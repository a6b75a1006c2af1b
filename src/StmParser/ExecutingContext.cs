using System.Collections.Generic;

namespace StmParser
{
    ///<summary> Состояние выполнения скрипта </summary>
    public class ExecutingContext
    {
        public Script scr;
        ///<summary> Выполняемый блок </summary>
        public StmBlock bl;
        ///<summary> Числовые переменные </summary>
        public Dictionary<string, double> nvs = new Dictionary<string, double>();
        ///<summary> Строковые переменные </summary>
        public Dictionary<string, string> svs = new Dictionary<string, string>();
        
        ///<summary> Присваивает переменной значение; переменная из !SngDef получает значение своего типа </summary>
        public void SetVar(string vname, object val)
        {
            // Clearing both dictionaries first keeps a name in at most one of them. A null value
            // leaves the name unset, and reading it then gives null.
            nvs.Remove(vname);
            svs.Remove(vname);
            // A !SngDef variable is converted to its declared type with ObjToNum or ObjToStr.
            if (scr.SngDefNums.ContainsKey(vname)) val = StmBase.ObjToNum(val);
            else if (scr.SngDefStrs.ContainsKey(vname)) val = StmBase.ObjToStr(val);
            if (val is double d) nvs[vname] = d;
            else if (val is string s) svs[vname] = s;
        }
    }
}
