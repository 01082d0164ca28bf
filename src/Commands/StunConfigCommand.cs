/*
 * Reads or replaces the default STUN server endpoint kept in application settings, then replies
 * with the host and port. The constructor overload, chosen by the options type, decides the
 * action. GetOptions takes a snapshot of the stored endpoint. SetOptions parses the second
 * argument into a new endpoint. The chosen method is stored in impl.
 */
namespace Eldenia.Bugle.Agent.Commands
{
    using System;
    using System.Net;
    using System.Windows.Forms;

    using Eldenia.Bugle.Agent.Network;
    using Eldenia.Bugle.Agent.Properties;
    using Eldenia.Bugle.Agent.Resources;

    public class StunConfigCommand : Command
    {
        public IPEndPoint stun;

        public StunConfigCommand(GetOptions options)
        {
            this.stun = Settings.Default.StunServer;
            this.impl = this.GetStun;
        }

        public StunConfigCommand(SetOptions options)
        {
            // Arguments[1] is read below, so fewer than two arguments is rejected with the
            // set-stun usage text.
            if (options.Arguments.Count < 2)
            {
                throw new ArgumentException(CommandHelp.SetStun);
            }

            this.stun = IPEndPointParser.Parse(options.Arguments[1], 3478);
            this.impl = this.SetStun;
        }

        private void GetStun()
        {
            IPHostEntry stun = HostEntryFactory.Create(this.stun.Address);
            this.DoReply("{0}:{1}", stun.GetNiceHostName(), this.stun.Port);
        }

        private void SetStun()
        {
            // The old host and port are read before the setting is overwritten, so the reply can
            // show both old and new values.
            IPHostEntry current = HostEntryFactory.Create(Settings.Default.StunServer.Address);
            IPHostEntry stun = HostEntryFactory.Create(this.stun.Address);
            int currentPort = Settings.Default.StunServer.Port;

            Settings.Default.StunServer = this.stun;
            this.DoReply("Default STUN server changed from {0}:{1} to {2}:{3}.", current.GetNiceHostName(), currentPort, stun.GetNiceHostName(), this.stun.Port);
        }
    }
}
