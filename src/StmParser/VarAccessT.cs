namespace StmParser
{
    ///<summary> Тип доступа к переменной из !SngDef </summary>
    public enum VarAccessT { none, read_only, init_only }
}
