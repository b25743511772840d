/*
 * Runs the built ProcInfo.dll through dotnet as a child process and checks its standard output for
 * this test process. Run captures the output and requires exit code 0, and Blocks counts how many
 * detail blocks mention this process's id. The tests vary the arguments: none, a help flag, ids,
 * an exact name and a regex pattern.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace ProcInfo.Tests
{
    /// <summary>
    /// Runs the built ProcInfo.dll as its users do, and looks for this test process in what it prints.
    /// </summary>
    public class ProgramTests
    {
        private static readonly Process self = Process.GetCurrentProcess();

        private static string Run(params string[] args)
        {
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ProcInfo.dll"));
            foreach (var arg in args)
                info.ArgumentList.Add(arg);
            using (var process = Process.Start(info))
            {
                // Reading all output before waiting keeps the child from blocking on a full pipe.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        private static int Blocks(string output)
        {
            // The trailing space stops id 12 from matching "(ID=123 ".
            return Regex.Matches(output, "\\(ID=" + self.Id + " ").Count;
        }

        [Fact]
        public void NoArgumentListsEveryProcess()
        {
            // The id is right-aligned to width five, then two spaces and the name, e.g. "   42
            // dotnet".
            Assert.Contains(string.Format("{0,5}  {1}", self.Id, self.ProcessName), Run());
        }

        [Fact]
        public void HelpFlagInAnyCasePrintsUsage()
        {
            var output = Run("/H");
            Assert.StartsWith("Displays a list of processes", output);
            Assert.Equal(0, Blocks(output));
        }

        [Fact]
        public void IdShowsItsBlock()
        {
            var output = Run(self.Id.ToString());
            Assert.Equal(1, Blocks(output));
            Assert.Contains("Running for", output);
            // An id of int.MaxValue beside the real id must still give exactly one block.
            Assert.Equal(1, Blocks(Run(int.MaxValue.ToString(), self.Id.ToString())));
        }

        [Fact]
        public void ExactNameShowsItsBlock()
        {
            Assert.Equal(1, Blocks(Run(self.ProcessName)));
        }

        [Fact]
        public void IdAndPatternMixedShowABlockEach()
        {
            Assert.Equal(2, Blocks(Run(self.Id.ToString(), "^" + Regex.Escape(self.ProcessName) + "$")));
            Assert.Equal(1, Blocks(Run("g++", self.Id.ToString())));
        }
    }
}
