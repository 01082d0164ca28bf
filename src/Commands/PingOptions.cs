namespace Eldenia.Bugle.Agent.Commands
{
    using CommandLine;
    using CommandLine.Text;

    public class PingOptions : Options
    {
        private const int BufferSizeMax = 65536;
        private const int BufferSizeMin = 0;
        private const int CountMax = 32;
        private const int CountMin = 1;
        private const int IntervalMax = 60000;
        private const int IntervalMin = 100;
        private const int IntervalMinRepeated = 500;
        private const int TimeoutMax = 60000;
        private const int TimeoutMin = 0;
        private const int TtlMax = 255;
        private const int TtlMin = 1;

        [Option('l', "size", DefaultValue = 32, HelpText = "amount of data in bytes to send")]
        public int BufferSize { get; set; }

        [Option('n', "count", MutuallyExclusiveSet = "finite", DefaultValue = 4, HelpText = "number of echo requests to send")]
        public int Count { get; set; }

        [Option('f', "dont-fragment", HelpText = "use 'do not fragment' flag")]
        public bool DoNotFragment { get; set; }

        [Option("interval", DefaultValue = 1000, HelpText = "wait interval in milliseconds between sending each packet")]
        public int Interval { get; set; }

        [Option('t', "repeated", MutuallyExclusiveSet = "infinite", HelpText = "ping the specified host until stopped")]
        public bool IsRepeated { get; set; }

        [Option('w', "timeout", DefaultValue = 3000, HelpText = "timeout in milliseconds to wait for each reply")]
        public int Timeout { get; set; }

        [Option('i', "ttl", DefaultValue = 128, HelpText = "time to live")]
        public int TimeToLive { get; set; }

        public override ICommand CreateCommand()
        {
            this.ValidateRanges();
            return new PingCommand(this);
        }

        public override bool GetHelpText(HelpText help)
        {
            help.AddPostOptionsLine("");
            help.AddPostOptionsLine("Use 'ping stop' to stop currently running repeated ping execution");

            return false;
        }

        private void ValidateRanges()
        {
            Throw.IfOutOfRange("count", Count, CountMin, CountMax);
            Throw.IfOutOfRange("ttl", TimeToLive, TtlMin, TtlMax);
            Throw.IfOutOfRange("size", BufferSize, BufferSizeMin, BufferSizeMax);
            Throw.IfOutOfRange("timeout", Timeout, TimeoutMin, TimeoutMax);
            Throw.IfOutOfRange("interval", Interval, IsRepeated ? IntervalMinRepeated : 0, IntervalMax);
        }
    }
}
