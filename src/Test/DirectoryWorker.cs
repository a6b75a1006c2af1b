/*
 * Thread body for one subdirectory. It runs the tester on that subdirectory, then increments the
 * shared counter under its lock so the parent waiting in StartTesting sees completion.
 */
using PABCSystem;

namespace Test
{
    public class DirectoryWorker
    {
        public DirectoryJob Job;
        public Tester Tester;
        
        public void InitFields()
        {
            
        }
        
        public void Run()
        {
            Tester.Test(Job.dir);
            
            lock (Job.Counter.done_lock) ++Job.Counter.done;
        }
        
        public DirectoryWorker() => InitFields();
        
        static DirectoryWorker()
        {
        }
    }
}
