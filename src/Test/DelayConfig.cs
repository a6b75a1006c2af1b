/*
 * Holds a delay in milliseconds, which TimedExecution sleeps before aborting its watched thread.
 */
using PABCSystem;

namespace Test
{
    public class DelayConfig
    {
        public int DelayMs;
        
        public void InitFields()
        {
            
        }
        
        public DelayConfig(int _ms)
        {
            InitFields();
            DelayMs = _ms;
        }
        
        protected internal DelayConfig() => InitFields();
        
        static DelayConfig()
        {
        }
    }
}
