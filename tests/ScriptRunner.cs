using System;
using System.IO;
using rough;

namespace RoughScript.Tests
{
    /// <summary>
    /// Loads lines into a host, runs them and returns what was written to the console, a line each.
    /// </summary>
    internal static class ScriptRunner
    {
        public static string[] Run(RScript host, params string[] lines)
        {
            host.Load(lines, 1);
            return Capture(() => host.Run());
        }

        public static string[] Capture(Action action)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
