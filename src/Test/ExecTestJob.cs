/*
 * Carries one execution test's directory and the ExecTester whose main_fname picks the script.
 * InitFields runs before dir is assigned, so a null _dir stays null.
 */
using PABCSystem;
using StmParser;
using MiscData;

namespace Test
{
    public class ExecTestJob
    {
        public ExecTester Tester;
        public string dir;
        
        public void InitFields()
        {
            if (string.IsNullOrEmpty(dir)) dir = "";
        }
        
        public ExecTestJob(string _dir)
        {
            InitFields();
            dir = _dir;
        }
        
        protected internal ExecTestJob() => InitFields();
        
        static ExecTestJob()
        {
        }
    }
}
