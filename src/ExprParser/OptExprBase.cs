using System;
using System.Collections.Generic;

namespace ExprParser
{
    ///<summary> Узел выражения </summary>
    public abstract class OptExprBase
    {
        ///<summary> Вычисляет значение (double, string или null) по значениям переменных </summary>
        public abstract object Calc(Dictionary<string, double> nvs, Dictionary<string, string> svs);
        
        ///<summary> Значение константы </summary>
        public object GetRes() => Calc(null, null);
        
        ///<summary> Сворачивает операции над константами; возвращает this, если сворачивать нечего </summary>
        public virtual OptExprBase Optimize() => this;
        
        ///<summary> Проверяет, читает ли выражение переменную vn </summary>
        public virtual bool ReadsVar(string vn) => false;
        
        ///<summary> Ставит f(имя) на место каждой переменной, для которой f даёт не null </summary>
        public virtual OptExprBase ReplaceVars(Func<string, OptExprBase> f) => this;
    }
}
