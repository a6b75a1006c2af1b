/*
 * Holds one statement so that Pair can join it with any number of different OptExprWrapper values,
 * each into its own tuple.
 */
using ExprParser;
using PABCSystem;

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
            return System.Tuple.Create(Statement, a);
        }
        
        public StmExprPair() => InitFields();
        
        static StmExprPair()
        {
        }
    }
}
