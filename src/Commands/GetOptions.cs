using System;
using CommandLine;
using CommandLine.Text;
using Eldenia.Bugle.Agent.Resources;

namespace Eldenia.Bugle.Agent.Commands
{
    public class GetOptions : Options
    {
        #region Properties

        [Option('t', "type", DefaultValue = ConfigPatternType.Default)]
        public ConfigPatternType PatternType { get; set; }

        #endregion

        #region Methods

        public override ICommand CreateCommand()
        {
            if (this.Arguments.Count == 0)
            {
                throw new ArgumentException(CommandHelp.Get);
            }

            switch (this.Command)
            {
                case "timeout":
                    return new GetTimeoutCommand(this);

                case "phone":
                    return new GetPhoneCommand(this);

                case "stun":
                    return new StunConfigCommand(this);

                default:
                    throw new ArgumentException(CommandHelp.Get);
            }
        }

        public override bool GetHelpText(HelpText help)
        {
            AddPreOptionLines(help, CommandHelp.Get);

            return true;
        }

        #endregion
    }

}
