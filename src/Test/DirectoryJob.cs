/*
 * Describes one subdirectory to test, along with the CompletionCounter shared by all sibling jobs.
 */
using PABCSystem;

namespace Test
{
    public class DirectoryJob
    {
        public CompletionCounter Counter;
        public string dir;
        
        public void InitFields()
        {
            if (string.IsNullOrEmpty(dir)) dir = "";
        }
        
        public DirectoryJob() => InitFields();
        
        static DirectoryJob()
        {
        }
    }
}
