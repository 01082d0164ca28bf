using CommandLine;
using CommandLine.Text;

namespace Eldenia.Bugle.Agent.Commands
{
    public class HistoryOptions : Options
    {
        #region Properties

        [Option('l', "list", HelpText = "list history")]
        public bool ListHistory { get; set; }

        #endregion

        #region Methods

        public override ICommand CreateCommand()
        {
            return new HistoryCommand(this);
        }

        public override bool GetHelpText(HelpText help)
        {
            return false;
        }

        #endregion
    }
}
