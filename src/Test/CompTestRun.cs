/*
 * Compiles and then optimizes one compile test's script. CompileScript must run first, because
 * OptimizeScript uses the Script it assigns.
 */
using PABCSystem;
using StmParser;

namespace Test
{
    public class CompTestRun
    {
        public CompTestJob Job;
        public Script Script;
        
        public void InitFields()
        {
            
        }
        
        public void CompileScript()
        {
            MiscData.ExecParams prm = new MiscData.ExecParams();
            prm.InitDefaults();
            prm.SupprIO = true;
            
            // Path is dir/main_fname, or dir/Main.sac when main_fname is null, which LoadSettings
            // leaves it as when there is no #MainFName entry.
            Script = new Script($@"{Job.dir}/{(Job.Tester.main_fname != null ? Job.Tester.main_fname : "Main.sac")}", prm);
        }
        
        public void OptimizeScript()
        {
            // Runs Optimize ten times in a row on the same script.
            for (int i = 1; i <= 10; ++i)
            {
                Script.Optimize();
            }
        }
        
        public CompTestRun() => InitFields();
        
        static CompTestRun()
        {
        }
    }
}
