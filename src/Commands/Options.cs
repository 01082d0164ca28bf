namespace Eldenia.Bugle.Agent.Commands
{
    using System.Collections.Generic;
    using System.Linq;
    using CommandLine;
    using CommandLine.Text;

    /// <summary>
    /// Represents command line options and arguments.
    /// </summary>
    public abstract class Options : ICommandFactory
    {
        [ValueList(typeof(List<string>), MaximumElements = -1)]
        public IList<string> Arguments { get; set; }

        /// <summary>
        /// Returns first argument of the command line.
        /// </summary>
        public string Command
        {
            get { return Arguments[0].ToLowerInvariant(); }
        }

        /// <summary>
        /// Returns second argument of the command line if specified.
        /// </summary>
        public string SubCommand
        {
            get { return Arguments[1].ToLowerInvariant(); }
        }

        /// <summary>
        /// Creates object of <see cref="ICommand"/> that implements a specific command.
        /// </summary>
        /// <returns>Object of <see cref="ICommand"/>.</returns>
        public abstract ICommand CreateCommand();

        /// <summary>
        /// Returns an optional argument if it is specified, otherwise returns a default value.
        /// </summary>
        /// <param name="index">The optional argument index.</param>
        /// <param name="defaultValue">Default value in case the argument is not specified.</param>
        /// <returns>String with the optional argument value if it is specified, otherwise returns a default value.</returns>
        public string GetOptionalArgument(int index, string defaultValue)
        {
            return Arguments.Count > index ? Arguments[index] : defaultValue;
        }

        /// <summary>
        /// Gets this help text describing the command.
        /// </summary>
        /// <param name="help"><see cref="HelpText"/> reference.</param>
        /// <returns>True is <paramref name="help"/> required decoration when printing help else false.</returns>
        public abstract bool GetHelpText(HelpText help);

        protected static void AddPreOptionLines(HelpText help, string text)
        {
            text.Split(new[] { "\r\n" }, System.StringSplitOptions.None).ToList().ForEach(s => help.AddPreOptionsLine(s));
        }
    }
}
