/*
 * Carries one compile test's directory and the CompTester whose main_fname picks the script.
 * InitFields runs before dir is assigned, so a null _dir stays null.
 */
using PABCSystem;
using StmParser;
using MiscData;

namespace Test
{
    public class CompTestJob
    {
        public CompTester Tester;
        public string dir;
        
        public void InitFields()
        {
            if (string.IsNullOrEmpty(dir)) dir = "";
        }
        
        public CompTestJob(string _dir)
        {
            InitFields();
            dir = _dir;
        }
        
        protected internal CompTestJob() => InitFields();
        
        static CompTestJob()
        {
        }
    }
}
