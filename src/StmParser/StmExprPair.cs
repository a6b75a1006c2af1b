using ExprParser;
using PABCSystem;
using StmParser;

namespace StmParser
{
    public class StmExprPair
    {
        public StmBase Statement;
        
        public void InitFields()
        {
            
        }
        
        public System.Tuple<StmBase, ExprParser.OptExprWrapper> Pair(ExprParser.OptExprWrapper a)
        {
            OptExprWrapper b = a;
            return System.Tuple.Create(Statement, b);
        }
        
        public StmExprPair() => InitFields();
        
        static StmExprPair()
        {
        }
    }
}
