namespace Eldenia.Bugle.Agent.Commands
{
    using System;
    using System.Diagnostics;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Text;
    using System.Threading;

    using Eldenia.Bugle.Agent.Network;

    using Networking = System.Net.NetworkInformation;

    public class PingCommand : Command
    {
        static object sync = new object();
        static PingCommand repeated;

        private readonly byte[] message;
        private readonly PingOptions options;
        private readonly Networking.PingOptions param;
        private Networking.Ping ping;
        private readonly Statistics statistics;
        private Stopwatch stopwatch;
        private readonly IPHostEntry target;

        public PingCommand(PingOptions options)
        {
            if (options.Arguments.IsNullOrEmpty())
            {
                throw new ArgumentException(Agent.Resources.CommandHelp.Ping);
            }

            if (StopVerbs.IsStopVerb(options.Command))
            {
                impl = PingAbort;
                return;
            }

            target = HostEntryFactory.Create(options.Arguments[0]);

            this.options = options;
            message = new byte[this.options.BufferSize];
            param = new Networking.PingOptions(this.options.TimeToLive, this.options.DoNotFragment);
            statistics = new Statistics();
            impl = PingExecute;
        }

        private void Abort()
        {
            options.IsRepeated = false;

            ping.Dispose();
        }

        private void OnPingCompleted(object sender, PingCompletedEventArgs e)
        {
            statistics.UpdateWith(e.Reply);

            if (e.Reply.Status == IPStatus.Success)
            {
                DoReply("{0}: size={1} rtt={2}ms ttl={3}", e.Reply.Address, e.Reply.Buffer.Length, e.Reply.RoundtripTime, e.Reply.Options.Ttl);
            }
            else
            {
                DoReply("{0}: {1}", e.Reply.Address, e.Reply.Status);
            }

            if (options.IsRepeated || (statistics.Sent < options.Count))
            {
                SendNextPing();
            }
            else
            {
                Abort();

                OnReply(statistics.MakeReport(target.GetNiceHostName()));
            }
        }

        private void PingAbort()
        {
            PingCommand ping;

            lock (sync)
            {
                ping = repeated;
                repeated = null;
            }

            if (ping == null)
            {
                OnReply("There is no repeated ping operation in progress...");
                return;
            }

            ping.Abort();

            OnReply(ping.statistics.MakeReport(ping.target.GetNiceHostName()));
        }

        private void PingExecute()
        {
            if (options.IsRepeated)
            {
                lock (sync)
                {
                    if (repeated != null)
                    {
                        throw new InvalidOperationException("Another repeated ping operation is in progress...");
                    }

                    repeated = this;
                }
            }

            ping = new Networking.Ping();
            ping.PingCompleted += OnPingCompleted;

            DoReply("Pinging {0} with {1} bytes of data:", target.GetNiceHostName(), options.BufferSize);

            SendNextPing();
        }

        private void SendNextPing()
        {
            while ((stopwatch != null) && (stopwatch.ElapsedMilliseconds < options.Interval))
            {
                Thread.Sleep(100);
            }

            statistics.OnPing();
            stopwatch = Stopwatch.StartNew();

            try
            {
                ping.SendAsync(target.GetAddress(), options.Timeout, message, param, null);
            }
            catch (ObjectDisposedException e)
            {
                logger.Debug(e.Message);
            }
        }

        private class Statistics
        {
            private long total;

            public Statistics()
            {
                Minimum = long.MaxValue;
                Maximum = long.MinValue;
            }

            public long Average
            {
                get { return Received != 0 ? total / Received : 0L; }
            }

            public int Lost
            {
                get { return Sent - Received; }
            }

            public long Maximum
            {
                get;
                private set;
            }

            public long Minimum
            {
                get;
                private set;
            }

            public int Received
            {
                get;
                private set;
            }

            public int Sent
            {
                get;
                private set;
            }

            public string MakeReport(string host)
            {
                var sb = new StringBuilder();

                sb.AppendFormat("{0}/{1} ({3}% loss)", Sent, Received, Lost, 100.0 - (((double)Received / Sent) * 100.0));

                if ((Minimum != long.MaxValue) && (Maximum != long.MinValue))
                {
                    sb.AppendFormat(" RTT min={0}ms/max={1}ms/avg={2}ms", Minimum, Maximum, Average);
                }

                return sb.ToString();
            }

            public void OnPing()
            {
                Sent++;
            }

            public void UpdateWith(PingReply reply)
            {
                if (reply.Status == IPStatus.Success)
                {
                    Received++;

                    total += reply.RoundtripTime;

                    Minimum = Math.Min(Minimum, reply.RoundtripTime);
                    Maximum = Math.Max(Maximum, reply.RoundtripTime);
                }
            }
        }
    }
}
