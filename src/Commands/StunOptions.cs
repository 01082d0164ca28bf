/*
 * Holds the stun command's optional port and checks it against the valid IP port range before a
 * StunCommand is built.
 */
namespace Eldenia.Bugle.Agent.Commands
{
    using System.Net;

    using CommandLine;
    using CommandLine.Text;

    public class StunOptions : Options
    {
        [Option('p', "port", HelpText = "port number")]
        public int PortNumber { get; set; }

        public override ICommand CreateCommand()
        {
            if (this.PortNumber != 0)
            {
                // IPEndPoint.MinPort and MaxPort bound the value to 0 through 65535.
                Throw.IfOutOfRange("port", this.PortNumber, IPEndPoint.MinPort, IPEndPoint.MaxPort);
            }

            return new StunCommand(this);
        }

        public override bool GetHelpText(HelpText help)
        {
            return false;
        }
    }
}
