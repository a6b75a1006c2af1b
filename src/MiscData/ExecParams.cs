namespace MiscData
{
    ///<summary> Настройки выполнения скрипта </summary>
    public struct ExecParams
    {
        ///<summary> Подавлять ли ввод-вывод </summary>
        public bool SupprIO;
        
        ///<summary> Задаёт полям значения по умолчанию </summary>
        public void InitDefaults()
        {
            // This is the same as the struct default, so default(ExecParams) behaves alike.
            SupprIO = false;
        }
    }
}
