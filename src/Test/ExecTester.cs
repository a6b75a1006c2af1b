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
            if (string.IsNullOrEmpty(exp_otp)) exp_otp = "";
        }
        
        internal override Tester Copy()
        {
            return new ExecTester();
        }
        
        internal override void Test(string dir = "TestSuite/TestExec")
        {
            ExecTester self = this;
            var job = new ExecTestJob(dir);
            job.Tester = this;
            try
            {
                var coreVars = new ExecTestRun();
                coreVars.Job = job;
                {
                    this.curr_dir = coreVars.Job.dir;
                    this.SettingsFile = coreVars.Job.dir + "/0.sactd";
                    if (self.StartTesting()) return;
                    self.LoadSettings();
                    if (!Settings.TryGetValue("#ExpOtp", out exp_otp)) exp_otp = null;
                    //Компиляция
                    if (Program.TimedExecute(new TimedAction(coreVars.CompileScript), 2000))
                    {
                        PABCSystem.PABCSystem.Write($"{coreVars.Job.dir}: Error, compiling took too long!{'\n'}");
                        return;
                    }
                    string str_res = coreVars.Script.ToString().Replace("#", "\\#").TrimEnd('\n');
                    
                    if (exp_opt_code == null)
                    {
                        // нету expopt -> генерация
                        File.AppendAllText(SettingsFile, $"\n #ExpOptCode\n{str_res}\n");
                        exp_opt_code = str_res;
                    }
                    else if (str_res != exp_opt_code)
                    {
                        // что-то пошло не так
                        PABCSystem.PABCSystem.Write($"{coreVars.Job.dir}: Error, wrong code!{'\n'}");
                        return;
                    }
                    
                    //Оптимизация
                    if (Program.TimedExecute(new TimedAction(coreVars.OptimizeScript), 2000))
                    {
                        PABCSystem.PABCSystem.Write($"{coreVars.Job.dir}: Error, optimizing took too long!{'\n'}");
                        return;
                    }
                    str_res = coreVars.Script.ToString().Replace("#", "\\#").TrimEnd('\n');
                    if (str_res != exp_opt_code)
                    {
                        // что-то пошло не так
                        PABCSystem.PABCSystem.Write($"{coreVars.Job.dir}: Error, wrong code after optimize!{'\n'}");
                        return;
                    }
                    
                    //Выполнение
                    coreVars.Output = new StringBuilder();
                    coreVars.Script.otp = (string x) => coreVars.OnOutput(x);
                    coreVars.Script.susp_called = () => coreVars.OnSuspended();
                    coreVars.Script.stoped = () => coreVars.OnStopped();
                    if (Program.TimedExecute(new TimedAction(coreVars.ExecuteScript), 5000)) coreVars.Output.Append("%aborted\n");
                    
                    str_res = coreVars.Output.ToString().TrimEnd('\n');
                    if (exp_otp == null) File.AppendAllText(SettingsFile, $"\n #ExpOtp\n{str_res}\n");
                    else if (str_res != exp_otp)
                    {
                        PABCSystem.PABCSystem.Write($"{coreVars.Job.dir}: Error, wrong output!{'\n'}");
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                {
                    PABCSystem.PABCSystem.Writeln($"Exception in {job.dir}: {e}");
                }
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
