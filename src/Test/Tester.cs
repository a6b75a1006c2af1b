/*
 * Base for testers driven by directories. A settings file (subclasses use 0.sactd) marks a
 * directory as a test, and its "#"-keyed sections hold the expected results. StartTesting either
 * reports that the directory is a test or tests each direct subdirectory on its own thread with a
 * Copy and waits. LoadSettings then parses the file into Settings and pulls out #ExpOptCode and
 * #MainFName. Subclasses set curr_dir and SettingsFile, then call StartTesting and, only if it
 * returns false, LoadSettings.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections.Generic;

using PABCSystem;

namespace Test
{
    public abstract class Tester
    {
        abstract internal Tester Copy();
        
        abstract internal void Test(string dir);
        
        internal string curr_dir;
        internal string SettingsFile;
        internal Dictionary<string, string> Settings;
        internal string exp_opt_code;
        internal string main_fname;
        
        public void InitDefaults()
        {
            if (string.IsNullOrEmpty(curr_dir)) curr_dir = "";
            if (string.IsNullOrEmpty(SettingsFile)) SettingsFile = "";
            // After LoadSettings, a missing key leaves these fields as null rather than "", and
            // the testers check for null.
            if (string.IsNullOrEmpty(exp_opt_code)) exp_opt_code = "";
            if (string.IsNullOrEmpty(main_fname)) main_fname = "";
        }
        
        // return true if there is no settings file: subdirs have been processed, and current dir needs no test
        // return false if we can start current test
        internal bool StartTesting()
        {
            if (!File.Exists(SettingsFile))
            {
                CompletionCounter counter = new CompletionCounter();
                int tot = 0;
                counter.done = 0;
                counter.done_lock = new object();
                // Only direct subdirectories are visited here. Deeper levels are reached when each
                // subdirectory's own Test calls StartTesting.
                foreach (var dir in Directory.EnumerateDirectories(curr_dir))
                {
                    var job = new DirectoryJob();
                    job.Counter = counter;
                    job.dir = dir;
                    var worker = new DirectoryWorker();
                    worker.Job = job;
                    // Each thread gets its own copy, because Test overwrites curr_dir, Settings
                    // and the expectation fields.
                    worker.Tester = this.Copy();
                    ++tot;
                    new Thread(worker.Run).Start();
                }
                while (counter.done < tot) PABCSystem.PABCSystem.Sleep(10);
                return true;
            }
            return false;
        }
        
        // Loads settings
        internal void LoadSettings()
        {
            bool escaped = false;
            Settings = new Dictionary<string, string>();
            var sfn_lines = PABCSystem.PABCSystem.ReadAllLines(SettingsFile);
            for (int i = 0; i < sfn_lines.Length; ++i)
            {
                var l = sfn_lines[i];
                // Lines before the first key, and any line not starting with "#", are skipped.
                // This includes keys written with a leading space.
                if (!l.StartsWith("#")) continue;
                
                StringBuilder value = new StringBuilder();
                // The key is the whole line, for example "#ExpOtp".
                string key = l;
                
                for (; ; )
                {
                    ++i;
                    if (i == sfn_lines.Length) break;
                    
                    l = sfn_lines[i];
                    // A value ends at the next line starting with "#" or " #". Lines like
                    // "#MainFName", "a.sac", "#ExpOtp", "1", "2" give MainFName "a.sac" and ExpOtp
                    // "1\n2".
                    if (l.StartsWith("#") || escaped || l.StartsWith(" #"))
                    {
                        // Steps back so the outer loop's ++i lands on the next key line.
                        --i;
                        break;
                    }
                    
                    value.Append(l); value.Append('\n');
                }
                // Dictionary.Add throws if the same key appears twice in the file.
                if (!key.StartsWith(" "))
                    Settings.Add(key, value.ToString().TrimEnd('\n'));
            }
            // null marks a missing entry, which callers test for instead of "".
            if (!Settings.TryGetValue("#ExpOptCode", out exp_opt_code)) exp_opt_code = null;
            if (!Settings.TryGetValue("#MainFName", out main_fname)) main_fname = null;
        }
        
        public Tester() => InitDefaults();
        
        public string SettingsFilePath
        {
            get
            {
                return SettingsFile;
            }
            set
            {
                SettingsFile = value;
            }
        }
        
        public string CurrentDirectory
        {
            get
            {
                return curr_dir;
            }
            set
            {
                curr_dir = value;
            }
        }
        
        static Tester()
        {
        }
    }
}
