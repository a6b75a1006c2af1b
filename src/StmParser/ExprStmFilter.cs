using ExprParser;
using PABCSystem;
using StmParser;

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
            StmBase b = a;
            return b != Expression;
        }
        
        public ExprStmFilter() => InitFields();
        
        static ExprStmFilter()
        {
        }
    }
}
