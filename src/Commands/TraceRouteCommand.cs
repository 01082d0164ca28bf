/*
 * Runs a traceroute to one target at a time and writes one reply line per finished hop, or stops
 * the running trace when the verb is a stop verb. The constructor stores the chosen action in
 * impl. For a trace, it resolves the target, builds a TraceRoute from the option limits and
 * subscribes to its Progress and Completed events. A static instance slot, guarded by a lock, lets
 * only one trace run at once: execute claims it, and completion or abort releases it.
 */
namespace Eldenia.Bugle.Agent.Commands
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Text;

    using Eldenia.Bugle.Agent.Network;
    using Eldenia.Bugle.Agent.Properties;
    using Eldenia.Bugle.Agent.Resources;

    public class TraceRouteCommand : Command
    {
        /// <summary>
        /// Guards instance, and every read or write of that slot happens inside this lock.
        /// </summary>
        private static object sync = new object();
        /// <summary>
        /// The trace in progress, shared by all command objects; null when idle.
        /// </summary>
        private static TraceRouteCommand instance;
        private TraceRouteOptions options;
        private IPHostEntry target;
        private TraceRoute traceroute;
        private Stopwatch stopwatch;

        public TraceRouteCommand(TraceRouteOptions options)
        {
            if (options.Arguments.IsNullOrEmpty())
            {
                throw new ArgumentException(CommandHelp.TraceRoute);
            }

            // A stop verb returns before options, target and traceroute are set, so those fields
            // stay null on an abort command, which acts on the stored instance instead.
            if (StopVerbs.IsStopVerb(options.Command))
            {
                this.impl = this.TraceRouteAbort;
                return;
            }

            this.options = options;
            this.target = HostEntryFactory.Create(options.Arguments[0]);
            this.traceroute = new TraceRoute(this.options.MaxHops, this.options.QueriesNumber, TimeSpan.FromMilliseconds(this.options.WaitTimeout));
            this.traceroute.Progress += new EventHandler<TraceRouteProgressEventArgs>(this.OnTracerouteProgress);
            this.traceroute.Completed += new EventHandler<TraceRouteCompletedEventArgs>(this.OnTracerouteCompleted);
            this.impl = this.TraceRouteExecute;
        }

        private void TraceRouteExecute()
        {
            lock (sync)
            {
                // Checking and claiming the slot under one lock stops two concurrent executes from
                // both starting.
                if (TraceRouteCommand.instance != null)
                {
                    throw new InvalidOperationException("Another traceroute operation is in progress...");
                }

                TraceRouteCommand.instance = this;
            }

            this.DoReply("\r\nTracing route to {0}\r\nover a maximum of {1} hops:", this.target.GetNiceHostName(), this.options.MaxHops);
            this.stopwatch = Stopwatch.StartNew();
            // Hop lines and the final summary come from the Progress and Completed handlers
            // subscribed in the constructor.
            this.traceroute.SendAsync(this.target.GetAddress());
        }

        private void TraceRouteAbort()
        {
            TraceRouteCommand instance;

            // The slot is read and cleared in one step, so a second stop finds nothing; Abort is
            // then called outside the lock.
            lock (sync)
            {
                instance = TraceRouteCommand.instance;
                TraceRouteCommand.instance = null;
            }

            if (instance == null)
            {
                this.OnReply("There is no traceroute operation in progress...");
            }
            else
            {
                instance.traceroute.Abort();
            }
        }

        private void OnTracerouteProgress(object sender, TraceRouteProgressEventArgs e)
        {
            // Only progress events that mark a finished hop produce a line.
            if (e.IsHopCompleted)
            {
                this.DoReply(e);
            }
        }

        private void OnTracerouteCompleted(object sender, TraceRouteCompletedEventArgs e)
        {
            // Both branches report the seconds since execute started the stopwatch, to two
            // decimals.
            if (e.Cancelled)
            {
                this.DoReply("Trace canceled at user request after {0:F2} seconds.", this.stopwatch.Elapsed.TotalSeconds);
            }

            else
            {
                this.DoReply("Trace completed in {0:F2} seconds.", this.stopwatch.Elapsed.TotalSeconds);
            }

            // Frees the slot for the next trace; abort may already have set it to null.
            lock (sync)
            {
                TraceRouteCommand.instance = null;
            }
        }

        /// <summary>
        /// Formats one hop line: the hop number right-aligned in two characters, then one column
        /// per query, then an address. For example, hop 3 with replies of 12 ms and 15 ms gives " 3
        /// 12 ms   15 ms" before the address.
        /// </summary>
        private void DoReply(TraceRouteProgressEventArgs e)
        {
            StringBuilder summary = new StringBuilder();

            foreach (TraceRouteReply reply in e.Replies)
            {
                // TtlExpired is how intermediate hops answer, so it is timed the same as Success.
                if (reply.Status == IPStatus.Success || reply.Status == IPStatus.TtlExpired)
                {
                    summary.AppendFormat(" {0,4:G} ms", reply.RoundtripTime);
                }
                else
                {
                    summary.Append(ToString(reply.Status).PadCenter(8));
                }
            }

            // Takes the first reply that carries a real address; IPAddress.Any counts as no
            // address.
            TraceRouteReply resolved = e.Replies.Where(r => r.Address != null && !r.Address.Equals(IPAddress.Any)).FirstOrDefault();
            string address;

            if (resolved == null)
            {
                // No usable address means the first reply's status name is shown, which requires
                // Replies to hold at least one entry.
                address = e.Replies[0].Status.ToString();
            }

            else if (this.options.DontResolve == true)
            {
                address = resolved.Address.ToString();
            }

            else
            {
                address = GetNiceHostName(resolved.Address);
            }

            this.DoReply("{0,2:G}{1}  {2}", e.CurrentHop, summary, address);
        }

        /// <summary>
        /// Maps failure statuses to short marks such as "*" for a timeout; any other status is
        /// logged as a warning and shown as "!!".
        /// </summary>
        private static string ToString(IPStatus status)
        {
            switch (status)
            {
                case IPStatus.TimedOut:
                    return "*";

                case IPStatus.DestinationHostUnreachable:
                    return "!H";

                case IPStatus.DestinationNetworkUnreachable:
                    return "!N";

                case IPStatus.DestinationProtocolUnreachable:
                    return "!P";

                case IPStatus.PacketTooBig:
                    return "!F";

                default:
                    TraceRouteCommand.logger.Warn("It is rather unexpected IPStatus value: {0}", status);
                    return "!!";
            }
        }

        /// <summary>
        /// Falls back to the numeric address when the reverse lookup throws, so one failed lookup
        /// still yields a hop line.
        /// </summary>
        private static string GetNiceHostName(IPAddress address)
        {
            try
            {
                return Dns.GetHostByAddress(address).GetNiceHostName();
            }

            catch (Exception e)
            {
                TraceRouteCommand.logger.Debug(e.Message);
                return address.ToString();
            }
        }
    }
}
