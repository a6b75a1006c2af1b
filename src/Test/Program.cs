using System;
using System.Runtime.ExceptionServices;
using System.Threading;

using PABCSystem;

namespace Test
{
    public static class Program
    {
        ///<summary> Выполняет p не дольше ms миллисекунд; возвращает true, если p пришлось прервать </summary>
        public static bool TimedExecute(Action p, int ms)
        {
            ExceptionDispatchInfo err = null;
            bool aborted = false;
            var te = new TimedExecution();
            te.Config = new DelayConfig(ms);
            // An abort sets the aborted flag. Other exceptions are captured so they can be
            // rethrown on the caller's thread with their original stack trace.
            te.exec_thr = new Thread(() =>
            {
                try
                {
                    p();
                }
                catch (ThreadAbortException)
                {
                    aborted = true;
                }
                catch (Exception e)
                {
                    err = ExceptionDispatchInfo.Capture(e);
                }
            });
            var wait_thr = new Thread(te.WaitAndAbort);
            // It runs in the background, so a waiter still sleeping after p has finished does not
            // keep the process alive.
            wait_thr.IsBackground = true;
            te.exec_thr.Start();
            wait_thr.Start();
            te.exec_thr.Join();
            // если p прервали, ждём, пока WaitAndAbort не запишет res; иначе wait_thr досыпает в фоне:
            // mono иногда падает, если прервать только что запущенный поток
            if (aborted) wait_thr.Join();
            // Any exception from p is rethrown here, after exec_thr has ended.
            err?.Throw();
            return te.res;
        }
        
        public static void Main()
        {
            try
            {
                var runner = new TestRunner();
                runner.done_lock = new object();
                new Thread(runner.RunExecTester).Start();
                new Thread(runner.RunCompTester).Start();
                while (runner.done < 2) PABCSystem.PABCSystem.Sleep(10);
                PABCSystem.PABCSystem.Writeln("Testing done");
            }
            catch (Exception e)
            {
                PABCSystem.PABCSystem.Writeln($"{e}");
            }
        }
    }
}
