/*
 * Runs a compile test on a directory. Without a 0.sactd settings file, the directory is fanned out
 * to its subdirectories. Otherwise the script is compiled under a 2000 ms limit and its printed
 * code is compared with the stored #ExpOptCode. When no expectation exists, the current code is
 * appended to the settings file and used as the expectation. Optimization then runs under the same
 * limit, but only a timeout is reported and the optimized code is not compared.
 */
using System;
using System.IO;

using PABCSystem;
using StmParser;
using MiscData;
using ExprParser;

namespace Test
{
    public class CompTester : Tester
    {
        public void InitFields()
        {
            
        }
        
        internal override Tester Copy()
        {
            // Returns a fresh tester, so each subdirectory thread gets its own settings state.
            return new CompTester();
        }
        
        internal override void Test(string dir = "TestSuite/TestComp")
        {
            var job = new CompTestJob(dir);
            job.Tester = this;
            try
            {
                var run = new CompTestRun();
                run.Job = job;
                this.curr_dir = run.Job.dir;
                this.SettingsFile = run.Job.dir + "/0.sactd";
                // True means there was no settings file and the subdirectories have already been
                // tested.
                if (StartTesting()) return;
                LoadSettings();
                //Компиляция
                if (Program.TimedExecute(run.CompileScript, 2000))
                {
                    PABCSystem.PABCSystem.Writeln($"{run.Job.dir}: Error, compiling took too long!");
                    return;
                }
                // "#" is escaped so code lines can't be read as setting keys, and trailing
                // newlines are trimmed to match the trimmed stored value.
                string str_res = run.Script.ToString().Replace("#", "\\#").TrimEnd('\n');
                
                if (exp_opt_code == null)
                {
                    // нету expopt -> генерация
                    File.AppendAllText(SettingsFile, $"\n #ExpOptCode\n{str_res}\n");
                    // The key is written with a leading space, and LoadSettings skips lines not
                    // starting with "#", so later runs don't load this generated entry while that
                    // space remains.
                    exp_opt_code = str_res;
                }
                else if (str_res != exp_opt_code)
                {
                    // что-то пошло не так
                    PABCSystem.PABCSystem.Writeln($"{run.Job.dir}: Error, wrong code!");
                }
                
                //Оптимизация
                if (Program.TimedExecute(run.OptimizeScript, 2000))
                {
                    PABCSystem.PABCSystem.Writeln($"{run.Job.dir}: Error, optimizing took too long!");
                    return;
                }
            }
            catch (Exception e)
            {
                // Any exception is reported against its directory instead of stopping sibling
                // tests.
                PABCSystem.PABCSystem.Writeln($"Exception in {job.dir}: {e}");
            }
        }
        
        public CompTester() => InitFields();
        
        static CompTester()
        {
        }
    }
}
