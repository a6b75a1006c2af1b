/*
 * Shared count of finished workers. done is only incremented under a lock on done_lock, which the
 * creator must set first.
 */
using PABCSystem;

namespace Test
{
    public class CompletionCounter
    {
        public int done;
        public object done_lock;
        
        public void InitFields()
        {
            
        }
        
        public CompletionCounter() => InitFields();
        
        static CompletionCounter()
        {
        }
    }
}
