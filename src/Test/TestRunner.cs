/*
 * Thread bodies that run the compile and execution suites from their fixed root directories. Each
 * increments done under done_lock when it finishes, so done_lock must be assigned before either
 * one starts.
 */
using PABCSystem;

namespace Test
{
    public class TestRunner
    {
        public int done;
        public object done_lock;
        
        public void InitFields()
        {
            
        }
        
        public void RunCompTester()
        {
            new CompTester().Test("TestSuite/TestComp");
            
            lock (done_lock) ++done;
        }
        
        public void RunExecTester()
        {
            new ExecTester().Test("TestSuite/TestExec");
            
            lock (done_lock) ++done;
        }
        
        public TestRunner() => InitFields();
        
        static TestRunner()
        {
        }
    }
}
