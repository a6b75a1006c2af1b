namespace StmParser
{
    ///<summary> Получает строку, которую выводит скрипт </summary>
    public delegate void OutputHandler(string s);
}
