namespace Eldenia.Bugle.Agent.Commands
{
    using System;

    using CommandLine.Text;

    public class ShowOptions : Options
    {
        public override ICommand CreateCommand()
        {
            if (this.Arguments.Count < 1)
            {
                throw new ArgumentException(Agent.Resources.CommandHelp.Show);
            }

            return new ShowCommand(this);
        }

        public override bool GetHelpText(HelpText help)
        {
            AddPreOptionLines(help, Agent.Resources.CommandHelp.Show);

            return true;
        }
    }
}
