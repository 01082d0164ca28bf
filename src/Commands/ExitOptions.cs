using CommandLine;
using CommandLine.Text;

namespace Eldenia.Bugle.Agent.Commands
{
    public class ExitOptions : Options
    {
        #region Properties

        public string Agent
        {
            get { return Arguments[0]; }
        }

        [Option('t', "timeout", HelpText = "time-out period in seconds before shutdown")]
        public int Timeout { get; set; }

        #endregion

        #region Methods

        public override ICommand CreateCommand()
        {
            return new ExitCommand(this);
        }

        public override bool GetHelpText(HelpText help)
        {
            return false;
        }

        #endregion
    }

}
