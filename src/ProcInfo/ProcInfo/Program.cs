/*
 * Implements a console command that prints information about running processes. Main picks the
 * mode: with no arguments it prints a short ID and name list, with a help flag as the first
 * argument it prints usage, and otherwise each argument is looked up in turn. An argument that
 * parses as an integer is treated as a process ID; any other argument is treated as a name or
 * regular expression. Both lookups end in the overload taking a Process, which prints the detail
 * block and handles its own errors.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;


namespace ProcInfo
{
    class Program
    {
        /// <summary>
        ///  <para>No message is given - Show a mini-list of al processes</para>
        /// <para>&nbsp;</para>
        /// <para>Otherwise Show a list of processes by name or id. </para>
        /// <para>Each name is a regular expression</para>
        /// <para>"-?" gives a help message</para>
        /// <para>&nbsp;</para>
        /// <para>Usage</para>
        /// <para>ProcInfo</para>
        /// <para>ProcInfo &lt;processID*&gt;</para>
        /// <para>ProcInfo &lt;regular expression&gt;*</para>
        /// </summary>
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                ShowProcessSummary();
                return;
            }
            // Only the first argument is checked for a help flag, so "ProcInfo x -?" searches for
            // "-?" as a name.
            var first = args[0].ToLower();
            if (first.Equals("-?") ||
                first.Equals("/?") ||
                first.Equals("-h") ||
                first.Equals("/h") ||
                first.Equals("-help"))
            {
                Console.WriteLine("Displays a list of processes");
                Console.WriteLine("     ProcInfo");
                Console.WriteLine("         All processes are listed.");
                Console.WriteLine("     ProcInfo <PID>");
                Console.WriteLine("         Process with id PID is listed");
                Console.WriteLine("     ProcInfo <RegEx>");
                Console.WriteLine("         Processes with names matching the regular expression RegEx is listed");
                Console.WriteLine("");
                return;
            }
            int pid;
            foreach (var arg in args)
            {
                // Numeric text always goes to the ID lookup, so a process whose name is all digits
                // cannot be found by name.
                if (int.TryParse(arg, out pid))
                    ShowProcessInfo(pid);
                else
                    ShowProcessInfo(arg);
            }
        }

        private static void ShowProcessInfo(string processName)
        {
            // GetProcessesByName needs the exact process name. When it returns two or more
            // processes, they are printed and the regex scan is skipped.
            var processes = Process.GetProcessesByName(processName);
            if (processes.Length > 1)
            {
                foreach (var process in processes)
                {
                    ShowProcessInfo(process);
                }
                return;
            }
            else
            {
                //Regex matching for process
                try
                {
                    // Zero or one exact matches fall through to a scan of every process. IsMatch
                    // finds the pattern anywhere in the name unless it is anchored, so "note" also
                    // matches any longer name containing it.
                    foreach (var process in Process.GetProcesses())
                    {
                        if (Regex.IsMatch(process.ProcessName, processName, RegexOptions.IgnoreCase))
                        {
                            ShowProcessInfo(process);
                        }
                    }
                } catch (ArgumentException e)
                {
                    Console.WriteLine("!!! Error matching {0} - {1}", processName, e.Message);
                }
            }

        }
        private static void ShowProcessInfo(int id)
        {
            try
            {
                // GetProcessById throws when no process has this ID. The catch turns that into an
                // error line.
                var process = Process.GetProcessById(id);
                ShowProcessInfo(process);
            } catch (Exception e)
            {
                Console.WriteLine("!!! Error getting info for process {0} - {1}", id, e.Message);
            }
        }

        private static void ShowProcessInfo(Process process)
        {
            try
            {
                // StartTime is read first. If it throws, which can happen for processes the caller
                // may not query, no header is printed, only the error line.
                var t = DateTime.Now.Subtract(process.StartTime).TotalSeconds;
                string scale = "seconds";
                // The value is scaled at most twice. For example, 7500 seconds becomes 125
                // minutes, then about 2.08 hours.
                if (t > 60)
                {
                    t = t / 60;
                    scale = "minutes";
                    if (t > 60)
                    {
                        t = t / 60;
                        scale = "hours";
                    }

                }
            Console.WriteLine("===========================================================================");
            Console.WriteLine("{0} (ID={1} Handle={2})", process.ProcessName, process.Id, process.Handle);
            // MainModule can throw after the first two header lines have already been written, so
            // the output for that process stops partway.
            Console.WriteLine(process.MainModule.FileName);
            Console.WriteLine("===========================================================================");
            Console.WriteLine("# Handles         {0,10}", process.HandleCount);
            Console.WriteLine("# Threads         {0,10}", process.Threads.Count);
            Console.WriteLine("WorkingSet        {0,10}", process.WorkingSet64);
            Console.WriteLine("Max Working set   {0,10}", process.MaxWorkingSet);
            Console.WriteLine("Started at        {0}", process.StartTime);
            Console.WriteLine("Running for            {0:0.00} {1}", t, scale);
            } catch (Exception e)
            {
                Console.WriteLine("!!! Error getting info for {0}({1}) - {2}", process.ProcessName, process.Id, e.Message);
            }
            // This blank line is printed whether the block succeeded or failed, so it separates
            // the entries.
            Console.WriteLine("");
        }

        private static void ShowProcessSummary()
        {
            foreach (var process in Process.GetProcesses())
            {
                // Prints one line per process, with the ID right-aligned in five characters.
                Console.WriteLine("{0,5}  {1}", process.Id, process.ProcessName);
            }

        }
        

    }
}
