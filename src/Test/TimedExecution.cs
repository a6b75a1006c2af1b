/*
 * Watchdog for a worker thread. WaitAndAbort sleeps for Config.DelayMs, then aborts exec_thr and
 * sets res to true, whether or not the thread had already finished. Config and exec_thr must be
 * set first.
 */
using System.Threading;
using PABCSystem;

namespace Test
{
    public class TimedExecution
    {
        public DelayConfig Config;
        public bool res;
        public Thread exec_thr;
        
        public void InitFields()
        {
            
        }
        
        public void WaitAndAbort()
        {
            PABCSystem.PABCSystem.Sleep(Config.DelayMs);
            exec_thr.Abort();
            res = true;
        }
        
        public TimedExecution() => InitFields();
        
        static TimedExecution()
        {
        }
    }
}
