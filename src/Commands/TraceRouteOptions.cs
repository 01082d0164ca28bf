/*
 * Command-line options for tracert and the bounds they must meet before a TraceRouteCommand is
 * built. Parsed values default to 32 hops, 3 queries and a 100 ms wait. CreateCommand range-checks
 * all three, so a bad value throws before any trace starts. The help output adds a line saying how
 * to stop a running trace.
 */
namespace Eldenia.Bugle.Agent.Commands
{
    using CommandLine;
    using CommandLine.Text;

    public class TraceRouteOptions : Options
    {
        /// <summary>
        /// Bounds passed to Throw.IfOutOfRange; the default wait of 100 ms sits exactly at
        /// WaitTimeoutMin.
        /// </summary>
        private const int MaxHopsMax = 256;
        private const int MaxHopsMin = 1;
        private const int QueriesNumberMax = 5;
        private const int QueriesNumberMin = 1;
        private const int WaitTimeoutMax = 5000;
        private const int WaitTimeoutMin = 100;

        /// <summary>
        /// When set, hop lines show numeric addresses and no reverse DNS lookup is made.
        /// </summary>
        [Option('d', "dont-resolve", HelpText = "do not resolve addresses to hostnames")]
        public bool DontResolve { get; set; }

        [Option('h', "max-hops", DefaultValue = 32, HelpText = "maximum number of hops to search for target")]
        public int MaxHops { get; set; }

        [Option('q', "queries-number", DefaultValue = 3, HelpText = "the number of probe packets per hop")]
        public int QueriesNumber { get; set; }

        /// <summary>
        /// Milliseconds; the command turns this into a TimeSpan when it builds the TraceRoute.
        /// </summary>
        [Option('w', "wait-timeout", DefaultValue = 100, HelpText = "wait timeout milliseconds for each reply")]
        public int WaitTimeout { get; set; }

        public override ICommand CreateCommand()
        {
            ValidateRanges();

            return new TraceRouteCommand(this);
        }

        public override bool GetHelpText(HelpText help)
        {
            help.AddPostOptionsLine(string.Empty);
            help.AddPostOptionsLine("Use 'tracert stop' to stop currently running execution");

            return false;
        }

        private void ValidateRanges()
        {
            Throw.IfOutOfRange("max-hops", MaxHops, TraceRouteOptions.MaxHopsMin, TraceRouteOptions.MaxHopsMax);
            Throw.IfOutOfRange("wait-timeout", WaitTimeout, TraceRouteOptions.WaitTimeoutMin, TraceRouteOptions.WaitTimeoutMax);
            Throw.IfOutOfRange("queries-number", QueriesNumber, TraceRouteOptions.QueriesNumberMin, TraceRouteOptions.QueriesNumberMax);
        }
    }
}
