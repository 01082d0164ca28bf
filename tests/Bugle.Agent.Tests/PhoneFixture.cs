using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Eldenia.Bugle.Agent.Tests
{
    /// <summary>
    /// Runs the SPA phone stand-in of stubs/ on <see cref="Address"/> and keeps what it prints.
    /// </summary>
    public sealed class PhoneFixture : IDisposable
    {
        public const string Address = "127.0.0.4";

        private readonly Process phone;

        public PhoneFixture()
        {
            var info = new ProcessStartInfo("python3", "\"" + Agent.RepositoryPath("stubs/spa_phone.py") + "\" " + Address)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };

            phone = Process.Start(info);
            phone.OutputDataReceived += (sender, e) => { if (e.Data != null) Requests.Enqueue(e.Data); };
            phone.BeginOutputReadLine();

            for (int i = 0; i < 50 && !Requests.Any(); i++)
            {
                Thread.Sleep(100);
            }
        }

        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        /// <summary>
        /// Tells whether the phone printed a request that contains <paramref name="text"/>, waiting a little for it.
        /// </summary>
        public bool Received(string text)
        {
            for (int i = 0; i < 20 && !Requests.Any(r => r.Contains(text)); i++)
            {
                Thread.Sleep(100);
            }

            return Requests.Any(r => r.Contains(text));
        }

        public void Dispose()
        {
            phone.Kill();
            phone.Dispose();
        }
    }
}
