namespace Eldenia.Bugle.Agent.Commands
{
    using System.Net;
    using System.Net.Sockets;
    using System.Text;

    using Eldenia.Bugle.Agent.Network;
    using Eldenia.Bugle.Agent.Properties;

    using Networking = System.Net.NetworkInformation;

    public class StunCommand : Command
    {
        private readonly StunOptions options;
        private readonly IPEndPoint server;

        public StunCommand(StunOptions options)
        {
            if (options.Arguments.Count < 1)
            {
                server = Agent.Properties.Settings.Default.StunServer;
            }
            else
            {
                server = IPEndPointParser.Parse(options.Arguments[0], 3478);
            }

            this.options = options;
            this.impl = Stun;
        }

        private void Stun()
        {
            DoReply("Detecting NAT using {0}:{1}", server.Address, server.Port);

            var sb = new StringBuilder();

            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.Bind(new IPEndPoint(IPAddress.Any, options.PortNumber));

                LumiSoft.Net.Stun.Client.StunResult result = LumiSoft.Net.Stun.Client.StunClient.Query(server.Address, server.Port, socket);

                sb.AppendLine();
                sb.AppendFormat("Network type:    {0}", result.NetType);
                sb.AppendLine();
                sb.AppendFormat("Local endpoint:  {0}", socket.LocalEndPoint);

                if (result.NetType != LumiSoft.Net.Stun.Client.StunNetType.UdpBlocked)
                {
                    sb.AppendLine();
                    sb.AppendFormat("Public endpoint: {0}", result.PublicEndPoint);
                }

                sb.AppendLine();
            }

            OnReply(sb.ToString());
        }
    }
}
