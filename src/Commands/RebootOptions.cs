namespace Eldenia.Bugle.Agent.Commands
{
    using CommandLine.Text;

    /// <summary>
    /// Defines command line parameters for <see cref="RebootCommand"/> command.
    /// </summary>
    public class RebootOptions : Options
    {
        public override ICommand CreateCommand()
        {
            return new RebootCommand(this);
        }

        public override bool GetHelpText(HelpText help)
        {
            AddPreOptionLines(help, Agent.Resources.CommandHelp.Reboot);

            return true;
        }
    }
}
