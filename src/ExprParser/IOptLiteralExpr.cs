namespace ExprParser
{
    ///<summary> Константа: её значение даёт GetRes </summary>
    public interface IOptLiteralExpr
    {
    }
}
