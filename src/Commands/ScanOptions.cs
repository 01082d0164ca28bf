using CommandLine.Text;

namespace Eldenia.Bugle.Agent.Commands
{
    public class ScanOptions : Options
    {
        public override ICommand CreateCommand()
        {
            return new ScanCommand(this);
        }

        public override bool GetHelpText(HelpText help)
        {
            AddPreOptionLines(help, Resources.CommandHelp.Scan);

            return true;
        }
    }
}
