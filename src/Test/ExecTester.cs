/*
 * Runs an execution test on a directory in stages, stopping at the first failure with a message.
 * The stages are: compile, check the printed code against #ExpOptCode, optimize, check the code
 * again, then run and compare the gathered output with #ExpOtp. Directories without 0.sactd are
 * fanned out to subdirectories by StartTesting. A missing code expectation is appended to the
 * settings file and used for the rest of this run. A missing output expectation is only appended,
 * not compared.
 */
using System;
using System.IO;
using System.Text;

using PABCSystem;
using StmParser;
using MiscData;
using ExprParser;

namespace Test
{
    public class ExecTester : Tester
    {
        internal string exp_otp;
        
        public void InitExpectedOutput()
        {
            // Test resets this to null when no #ExpOtp exists, so the "" set here only lasts until
            // a test starts.
            if (string.IsNullOrEmpty(exp_otp)) exp_otp = "";
        }
        
        internal override Tester Copy()
        {
            // Returns a fresh tester, so each subdirectory thread gets its own fields.
            return new ExecTester();
        }
        
        internal override void Test(string dir = "TestSuite/TestExec")
        {
            var job = new ExecTestJob(dir);
            job.Tester = this;
            try
            {
                var run = new ExecTestRun();
                run.Job = job;
                this.curr_dir = run.Job.dir;
                this.SettingsFile = run.Job.dir + "/0.sactd";
                if (StartTesting()) return;
                LoadSettings();
                // null means no stored output, which is kept distinct from an expected empty
                // output "".
                if (!Settings.TryGetValue("#ExpOtp", out exp_otp)) exp_otp = null;
                //Компиляция
                if (Program.TimedExecute(run.CompileScript, 2000))
                {
                    PABCSystem.PABCSystem.Write($"{run.Job.dir}: Error, compiling took too long!\n");
                    return;
                }
                string str_res = run.Script.ToString().Replace("#", "\\#").TrimEnd('\n');
                
                if (exp_opt_code == null)
                {
                    // нету expopt -> генерация
                    File.AppendAllText(SettingsFile, $"\n #ExpOptCode\n{str_res}\n");
                    exp_opt_code = str_res;
                }
                else if (str_res != exp_opt_code)
                {
                    // что-то пошло не так
                    PABCSystem.PABCSystem.Write($"{run.Job.dir}: Error, wrong code!\n");
                    // A code mismatch ends the test here, before optimization.
                    return;
                }
                
                //Оптимизация
                if (Program.TimedExecute(run.OptimizeScript, 2000))
                {
                    PABCSystem.PABCSystem.Write($"{run.Job.dir}: Error, optimizing took too long!\n");
                    return;
                }
                // Optimization must leave the printed code equal to the same expectation it had
                // after compilation.
                str_res = run.Script.ToString().Replace("#", "\\#").TrimEnd('\n');
                if (str_res != exp_opt_code)
                {
                    // что-то пошло не так
                    PABCSystem.PABCSystem.Write($"{run.Job.dir}: Error, wrong code after optimize!\n");
                    return;
                }
                
                //Выполнение
                run.Output = new StringBuilder();
                // Handlers are attached before execution so every output line and event is
                // captured.
                run.Script.otp = run.OnOutput;
                run.Script.susp_called = run.OnSuspended;
                run.Script.stoped = run.OnStopped;
                // A run longer than 5000 ms adds "%aborted", which becomes part of the compared
                // output: "a\n%aborted\n" trims to "a\n%aborted".
                if (Program.TimedExecute(run.ExecuteScript, 5000)) run.Output.Append("%aborted\n");
                
                str_res = run.Output.ToString().TrimEnd('\n');
                // On the first run the output is only recorded with a leading-space key, and no
                // comparison is made.
                if (exp_otp == null) File.AppendAllText(SettingsFile, $"\n #ExpOtp\n{str_res}\n");
                else if (str_res != exp_otp)
                {
                    PABCSystem.PABCSystem.Write($"{run.Job.dir}: Error, wrong output!\n");
                    return;
                }
            }
            catch (Exception e)
            {
                PABCSystem.PABCSystem.Writeln($"Exception in {job.dir}: {e}");
            }
        }
        
        public ExecTester() => InitExpectedOutput();
        
        public string ExpectedOutput
        {
            get
            {
                return exp_otp;
            }
            set
            {
                exp_otp = value;
            }
        }
        
        static ExecTester()
        {
        }
    }
}
