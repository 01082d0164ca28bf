namespace Eldenia.Bugle.Agent.Commands
{
    using CommandLine.Text;

    /// <summary>
    /// Defines command line parameters for <see cref="ResyncCommand"/> command.
    /// </summary>
    public class ResyncOptions : Options
    {
        public override ICommand CreateCommand()
        {
            return new ResyncCommand(this);
        }

        public override bool GetHelpText(HelpText help)
        {
            AddPreOptionLines(help, Agent.Resources.CommandHelp.Resync);

            return true;
        }
    }
}
