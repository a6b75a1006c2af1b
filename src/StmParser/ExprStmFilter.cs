/*
 * Holds one ExprStm and offers IsNotExpression, a predicate that is true for every statement that
 * compares unequal (!=) to that stored expression.
 */
using ExprParser;
using PABCSystem;

namespace StmParser
{
    public class ExprStmFilter
    {
        public ExprStm Expression;
        
        public void InitFields()
        {
            
        }
        
        public bool IsNotExpression(StmBase a)
        {
            return a != Expression;
        }
        
        public ExprStmFilter() => InitFields();
        
        static ExprStmFilter()
        {
        }
    }
}
