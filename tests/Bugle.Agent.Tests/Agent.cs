using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Eldenia.Bugle.Agent.Commands;
using Xunit;

// The agent keeps its settings, history and device cache for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Eldenia.Bugle.Agent.Tests
{
    /// <summary>
    /// Types commands at the agent the way its start does, through Processor.Process.
    /// </summary>
    internal static class Agent
    {
        /// <summary>
        /// Runs <paramref name="command"/> and returns its replies, up to the first that
        /// <paramref name="last"/> accepts (the first reply when null) or until no reply comes
        /// for <paramref name="seconds"/>.
        /// </summary>
        public static List<string> Run(string command, Func<string, bool> last = null, int seconds = 10)
        {
            var received = new BlockingCollection<string>();
            var replies = new List<string>();
            string reply;

            Processor.Process(command, (sender, e) => received.Add(e.Reply));

            while (received.TryTake(out reply, TimeSpan.FromSeconds(seconds)))
            {
                replies.Add(reply);

                if (last == null || last(reply))
                {
                    break;
                }
            }

            return replies;
        }

        /// <summary>
        /// Runs <paramref name="command"/> and returns its first reply, or null when none comes.
        /// </summary>
        public static string Reply(string command, int seconds = 10)
        {
            var replies = Run(command, null, seconds);
            return replies.Count == 0 ? null : replies[0];
        }

        public static string RepositoryPath(string path)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;

            while (!Directory.Exists(Path.Combine(dir, "stubs")))
            {
                dir = Path.GetDirectoryName(dir);
            }

            return Path.Combine(dir, path);
        }

        /// <summary>
        /// Runs a program of this machine and returns what it printed.
        /// </summary>
        public static string Output(string program, string arguments)
        {
            var info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };

            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
