using System;
using System.Threading;
using System.Windows.Forms;
using Eldenia.Bugle.Agent.Commands;
using Eldenia.Bugle.Agent.Network;

namespace Eldenia.Bugle.Agent
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            using (Environment.OSVersion.Platform == PlatformID.Win32NT ? ConsoleHandle.CreateOrAttach() : null)
            {
                var syslog = new SyslogServer();
                syslog.Message += (sender, e) => Console.WriteLine("{0}: {1}", e.Endpoint.Address, e.GetMessage());
                syslog.Start();

                if (args.Length > 0)
                {
                    Processor.Process(string.Join(" ", args), OnReply);
                }

                new Thread(ReadCommands) { IsBackground = true, Name = "Console Input" }.Start();

                Application.Run();

                syslog.Stop();
            }
        }

        private static void ReadCommands()
        {
            string line;

            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                {
                    Processor.Process(line, OnReply);
                }
            }
        }

        private static void OnReply(object sender, CommandReplyEventArgs e)
        {
            Console.WriteLine(e.Reply);
        }
    }
}
