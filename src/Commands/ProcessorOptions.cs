using CommandLine;
using CommandLine.Text;
using System;
using System.Linq;
using System.Reflection;

namespace Eldenia.Bugle.Agent.Commands
{
    public class ProcessorOptions : Options
    {
        #region Fields

        private string[] args;

        #endregion

        #region Ctors

        public ProcessorOptions(string[] args)
        {
            this.args = args;
        }

        #endregion

        #region Properties

        [VerbOption("exit", HelpText = "Stop application instance execution")]
        public ExitOptions Exit { get; set; }

        [VerbOption("fetch", HelpText = "Fetch specified object over the network to local cache")]
        public FetchOptions Fetch { get; set; }

        [VerbOption("get", HelpText = "Get specified run-time option or parameter")]
        public GetOptions Get { get; set; }

        [VerbOption(".", HelpText = "Repeat command from history or display history")]
        public HistoryOptions History { get; set; }

        [VerbOption("ping", HelpText = "Send ICMP echo request to network host")]
        public PingOptions Ping { get; set; }

        [VerbOption("reboot", HelpText = "Reboot specified device")]
        public RebootOptions Reboot { get; set; }

        [VerbOption("resync", HelpText = "Resynchronize specified device")]
        public ResyncOptions Resync { get; set; }
        
        [VerbOption("scan", HelpText = "Scan for network devices using specified protocol")]
        public ScanOptions Scan { get; set; }

        [VerbOption("set", HelpText = "Set specified run-time option or parameter")]
        public SetOptions Set { get; set; }

        [VerbOption("show", HelpText = "Show specified object or value")]
        public ShowOptions Show { get; set; }

        [VerbOption("stun", HelpText = "Perform STUN test over specified server")]
        public StunOptions Stun { get; set; }

        [VerbOption("tracert", HelpText = "Print the route packets trace to network host")]
        public TraceRouteOptions TraceRoute { get; set; }

        [VerbOption("web", HelpText = "Open specified address using default Internet browser")]
        public WebOptions Web { get; set; }

        #endregion

        #region Methods

        public override ICommand CreateCommand()
        {
            Options options = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.GetProperty)
                .Where(p => p.IsDefined(typeof(VerbOptionAttribute), false))
                .Where(p => p.PropertyType.IsSubclassOf(typeof(Options)))
                .Select(p => (Options)p.GetValue(this, null))
                .Where(p => p != null)
                .SingleOrDefault();

            if (options != null)
            {
                return options.CreateCommand();
            }
            else
            {
                throw new InvalidOperationException("The command line hasn't been parsed.");
            }
        }

        public override bool GetHelpText(CommandLine.Text.HelpText help)
        {
            return false;
        }

        [HelpVerbOption]
        public string GetUsage(string verb)
        {
            Options verbOptions = LookupOptions(verb);
            HelpText help = new HelpText
            {
                Heading = Environment.NewLine,
                Copyright = Environment.NewLine,
                AdditionalNewLineAfterOption = false,
                AddDashesToOption = ReferenceEquals(verbOptions, this) ? false : true
            };

            bool result = verbOptions.GetHelpText(help);

            if (!result)
            {
                // Just try to list all of the options.
                help.AddOptions(verbOptions);
            }

            return NormalizeLinebreaks(help);
        }

        private Options LookupOptions(string verb)
        {
            if (verb == null)
            {
                verb = string.Empty;
            }

            if (verb == "help" && args.Length > 1 && args[1] != "help")
            {
                return LookupOptions(args[1]);
            }

            Options options = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.GetProperty)
                .Where(p => p.GetCustomAttributes(typeof(VerbOptionAttribute), false).Cast<VerbOptionAttribute>().Any(a => a.LongName == verb))
                .Where(p => p.PropertyType.IsSubclassOf(typeof(Options)))
                .Select(p => (Options)Activator.CreateInstance(p.PropertyType))
                .SingleOrDefault();

            if (options == null)
            {
                options = this;
            }

            return options;
        }
        
        private string NormalizeLinebreaks(HelpText help)
        {
            string str = help.ToString();
            str = str.Trim(new char[] { '\r', '\n' });
            return "\r\n" + str;
        }

        #endregion
    }

}
