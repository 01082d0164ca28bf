/*
 * Options for the web command: builds a WebCommand from the parsed arguments and puts the
 * command's usage text before the option list in help.
 */
namespace Eldenia.Bugle.Agent.Commands
{
    using System.Net.Sockets;

    using CommandLine;
    using CommandLine.Text;

    using Eldenia.Bugle.Agent.Properties;
    using Eldenia.Bugle.Agent.Resources;

    public class WebOptions : Options
    {
        public override ICommand CreateCommand()
        {
            return new WebCommand(this);
        }

        public override bool GetHelpText(HelpText help)
        {
            AddPreOptionLines(help, CommandHelp.Web);
            return true;
        }
    }
}
