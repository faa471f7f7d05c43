/*
 * Runs the console executables from the test output folder as child processes and checks each line
 * they print against the expected text. The assembly attribute turns off parallel test runs. That
 * matters because the test classes swap shared state such as Console.Out, Trace listeners and the
 * current culture.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RoughScript.Tests
{
    /// <summary>
    /// Starts each console program under mono, as a user does, and reads what it prints.
    /// </summary>
    public class ProgramTests
    {
        private static string[] Run(string exe, string arguments)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, exe) + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
                WorkingDirectory = dir
            };
            // UTF-8 both in the child's locale and in how its output is decoded lets non-ASCII
            // expected lines compare exactly.
            info.EnvironmentVariables["LANG"] = "C.UTF-8";
            using (Process process = Process.Start(info))
            {
                // Closing standard input right away means a program that reads input gets
                // end-of-input immediately.
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                // Trim removes the trailing newline, so the split does not yield an empty last
                // line.
                return output.Trim().Split('\n');
            }
        }

        [Fact]
        public void Program001TakesTheElseBranchForATrueComparison()
        {
            Assert.Equal(new[] { "a<b" }, Run("RoughtScriptConsole.exe", ""));
        }

        [Fact]
        public void Program003ReadsCallsAndSetsMembersOfUser()
        {
            Assert.Equal(new[] { "张三", "科技大", "3班", "26" }, Run("RoughScriptConsole.exe", "test2.rs"));
        }
    }
}
