using PABCSystem;

namespace Test
{
    public class DelayConfig
    {
        public int DelayMs;
        
        public void InitFields()
        {
            
        }
        
        public DelayConfig(int _t)
        {
            InitFields();
            DelayMs = _t;
        }
        
        protected internal DelayConfig() => InitFields();
        
        static DelayConfig()
        {
        }
    }
}
