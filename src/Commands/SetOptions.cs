namespace Eldenia.Bugle.Agent.Commands
{
    using System;

    using CommandLine.Text;

    /// <summary>
    /// Represents configuration setting and updating commands.
    /// </summary>
    public class SetOptions : Options
    {
        public override ICommand CreateCommand()
        {
            if (this.Arguments.Count == 0)
            {
                throw new ArgumentException(Eldenia.Bugle.Agent.Resources.CommandHelp.Set);
            }

            switch (this.Command)
            {
                case "timeout":
                    return new SetCommand(this);
                case "stun":
                    return new StunConfigCommand(this);
                default:
                    throw new ArgumentException(Eldenia.Bugle.Agent.Resources.CommandHelp.Set);
            }
        }

        public override bool GetHelpText(HelpText help)
        {
            AddPreOptionLines(help, Agent.Resources.CommandHelp.Set);

            return true;
        }
    }
}
