using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace Eldenia.Bugle.Agent.Tests
{
    public class AgentTests
    {
        [Fact]
        public void Start_RunsItsArgumentsAndTypedCommandsPrintsSyslogAndEndsOnExit()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Bugle.Agent.exe");
            var info = new ProcessStartInfo("xvfb-run", "-a mono \"" + exe + "\" show hostname")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            var lines = new BlockingCollection<string>();

            using (var agent = Process.Start(info))
            {
                agent.OutputDataReceived += (sender, e) => { if (e.Data != null) lines.Add(e.Data); };
                agent.BeginOutputReadLine();

                try
                {
                    Assert.Equal(Environment.MachineName, Next(lines, l => l.Length > 0));

                    agent.StandardInput.WriteLine("show version");
                    Assert.Equal("1.0.0", Next(lines, l => l.Length > 0));

                    using (var device = new UdpClient())
                    {
                        byte[] datagram = Encoding.ASCII.GetBytes("<13>phone: registered");
                        device.Send(datagram, datagram.Length, "127.0.0.1", 514);
                    }

                    Assert.Equal("127.0.0.1: <13>phone: registered", Next(lines, l => l.Length > 0));

                    agent.StandardInput.WriteLine("exit " + Environment.MachineName);
                    Assert.Equal("Bugle instance " + Environment.MachineName + " is exiting...", Next(lines, l => l.Length > 0));
                    Assert.True(agent.WaitForExit(20000), "the agent did not end on exit");
                }
                finally
                {
                    if (!agent.HasExited)
                    {
                        agent.Kill();
                    }
                }
            }
        }

        [Fact]
        public void Help_ListsTheVerbsAndOneVerbsOptions()
        {
            Assert.Contains("tracert    Print the route packets trace to network host", Agent.Reply("help"));

            string ping = Agent.Reply("help ping");
            Assert.Contains("-n, --count", ping);
            Assert.Contains("Use 'ping stop' to stop currently running repeated ping execution", ping);
        }

        [Fact]
        public void Show_HostnameAndVersion()
        {
            Assert.Equal(Environment.MachineName, Agent.Reply("show hostname"));
            Assert.Equal("1.0.0", Agent.Reply("show version"));
            Assert.StartsWith(Resources.CommandHelp.Show, Agent.Reply("show"));
        }

        [Fact]
        public void Timeouts_AreReadSetAndKeptInTheirRange()
        {
            Assert.Equal("Parameter 'http' changed from '5' to '10'.", Agent.Reply("set timeout http 10"));
            Assert.Equal("'http' is '10'.", Agent.Reply("get timeout http"));
            Assert.Equal("Parameter 'http' changed from '10' to '5'.", Agent.Reply("set timeout http 5"));

            Assert.Contains("The value 'icmp' is outside the allowable range of '1'-'10'.", Agent.Reply("set timeout icmp 11"));
            Assert.Equal("'icmp' is '1'.", Agent.Reply("get timeout icmp"));
            Assert.Equal(Resources.CommandHelp.GetTimeout, Agent.Reply("get timeout dns"));
        }

        [Fact]
        public void History_ListsRepeatsAndRefusesAnIndexOutOfRange()
        {
            Agent.Reply("show hostname");
            Agent.Reply("show version");

            string list = Agent.Reply(". -l");
            Assert.StartsWith(Environment.NewLine + "  1: show version" + Environment.NewLine + "  2: show hostname", list);

            Assert.Equal(Environment.MachineName, Agent.Reply(". 2"));
            Assert.Equal("1.0.0", Agent.Reply("."));
            Assert.Contains("'index' must be in the range 1-", Agent.Reply(". 100000"));
        }

        [Fact]
        public void Comment_GivesNoReply()
        {
            Assert.Null(Agent.Reply("# show version", 2));
        }

        [Fact]
        public void Exit_NamingAnotherMachineDoesNothing()
        {
            Assert.Null(Agent.Reply("exit another-" + Environment.MachineName, 2));
            Assert.Equal(Resources.CommandHelp.Exit, Agent.Reply("exit"));
        }

        [Fact]
        public void Web_WithoutAddressAnswersItsHelp()
        {
            Assert.Equal(Resources.CommandHelp.Web, Agent.Reply("web"));
        }

        private static string Next(BlockingCollection<string> lines, Func<string, bool> match)
        {
            string line;

            while (lines.TryTake(out line, TimeSpan.FromSeconds(20)))
            {
                if (match(line))
                {
                    return line;
                }
            }

            return null;
        }
    }
}
