namespace Eldenia.Bugle.Agent.Commands
{
    using System;
    using System.IO;
    using System.Linq;
    using CommandLine;

    /// <summary>
    /// Parses and executes commands specified from the user
    /// as a complete string. For example, the following string
    /// is a command to Bugle agent for printing its version
    /// information.
    /// 
    /// bugle.agent.exe show version
    /// </summary>
    public class Processor : Command
    {
        private readonly string command;
        private bool recordHistory;

        /// <summary>
        /// Creates new instance of <see cref="Processor"/> class.
        /// </summary>
        /// <param name="command">Command string. Cannot be null or an empty string.</param>
        /// <param name="recordHistory">
        /// True to specify that the <paramref name="command"/> is
        /// to be recorded in the execution history.
        /// </param>
        public Processor(string command, bool recordHistory)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            this.command = command;
            this.recordHistory = recordHistory;
        }

        /// <summary>
        /// Executes specified <paramref name="command"/>.
        /// </summary>
        /// <param name="command">
        /// String containing the command. Cannot be null or an empty string.
        /// </param>
        /// <param name="receiver">
        /// <see cref="EventHandler{T}"/> method that handles the command's
        /// <see cref="Commands.Command.Reply"/> event.
        /// </param>
        public static void Process(string command, EventHandler<CommandReplyEventArgs> receiver)
        {
            var cmd = new Processor(command, true);

            cmd.Reply += receiver;

            cmd.Execute();
        }

        /// <summary>
        /// Implements the execution of a specific command type.
        /// Implementation must extend the base class.
        /// </summary>
        public override void Execute()
        {
            if (IsComment(command))
            {
                return;
            }

            try
            {
                var cmd = Parse().CreateCommand() as Command;

                cmd.Reply += OnReply;
                cmd.Execute();
            }
            catch (Exception e)
            {
                OnReply(e);

                recordHistory = false;
            }

            if (recordHistory && !command.StartsWith("."))
            {
                HistoryCommand.History.Add(command);
            }
        }

        private static bool IsComment(string s)
        {
            return new[] { "#", "!", "'", "\"", "//", ";", "@" }.Any(p => s.StartsWith(p));
        }

        private ProcessorOptions Parse()
        {
            using (var writer = new StringWriter())
            using (var parser = new Parser(with =>
                {
                    with.IgnoreUnknownArguments = true;
                    with.CaseSensitive = false;
                    with.HelpWriter = writer;
                }))
            {
                var args = command.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                var options = new ProcessorOptions(args);

                if (parser.ParseArguments(args, options, (v, o) => { }))
                {
                    return options;
                }

                throw new ArgumentException(writer.ToString());
            }
        }
    }
}
