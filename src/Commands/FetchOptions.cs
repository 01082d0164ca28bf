using CommandLine;
using CommandLine.Text;
using System;
using Eldenia.Bugle.Agent.Resources;

namespace Eldenia.Bugle.Agent.Commands
{
    public class FetchOptions : Options
    {
        #region Properties

        [Option('f', "force", HelpText = "forces the operation to be performed even if object already exists in cache")]
        public bool IsForce { get; set; }

        #endregion

        #region Methods

        public override ICommand CreateCommand()
        {
            if (this.Arguments.Count == 0)
            {
                throw new ArgumentException(CommandHelp.Fetch);
            }

            switch (this.Command)
            {
                case "phone":
                case "device":
                    return new FetchDeviceCommand(this);

                default:
                    throw new ArgumentException(CommandHelp.Fetch);
            }
        }

        public override bool GetHelpText(HelpText help)
        {
            AddPreOptionLines(help, CommandHelp.FetchDevice);

            return true;
        }

        #endregion
    }

}
