/*
 * Holds the state of one execution test: it compiles, optimizes and runs a script and gathers what
 * the script reports into Output. The three On methods are attached as the script's otp,
 * susp_called and stoped handlers. Each appends one line ending in '\n', so Output must exist
 * before execution.
 */
using System.Text;

using PABCSystem;
using StmParser;

namespace Test
{
    public class ExecTestRun
    {
        public ExecTestJob Job;
        public Script Script;
        public StringBuilder Output;
        
        public void InitFields()
        {
            
        }
        
        public void CompileScript()
        {
            MiscData.ExecParams prm = new MiscData.ExecParams();
            prm.InitDefaults();
            prm.SupprIO = true;
            
            // Path is dir/main_fname, or dir/Main.sac when main_fname is null.
            Script = new Script($@"{Job.dir}/{(Job.Tester.main_fname != null ? Job.Tester.main_fname : "Main.sac")}", prm);
        }
        
        public void ExecuteScript()
        {
            Script.Execute();
        }
        
        public void OptimizeScript()
        {
            // Runs Optimize ten times in a row on the same script.
            for (int i = 1; i <= 10; ++i)
            {
                Script.Optimize();
            }
        }
        
        public void OnStopped()
        {
            // Event lines start with '%' so they stand apart from ordinary output lines in the
            // compared text.
            Output.Append("%stoped\n");
        }
        
        public void OnSuspended()
        {
            Output.Append("%susp_called\n");
        }
        
        public void OnOutput(string line)
        {
            Output.Append(line);
            Output.Append('\n');
        }
        
        public ExecTestRun() => InitFields();
        
        static ExecTestRun()
        {
        }
    }
}
