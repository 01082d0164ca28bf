using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Eldenia.Bugle.Agent.Network
{
    public static class IPEndPointParser
    {
        /// <summary>
        /// Parses "host[:port]", where host is an IPv4 address or a host name.
        /// </summary>
        public static IPEndPoint Parse(string text, int defaultPort)
        {
            Throw.IfNullOrEmpty("text", text);

            string[] parts = text.Split(':');

            if (parts.Length > 2)
            {
                throw new FormatException(string.Format("'{0}' is not a valid endpoint.", text));
            }

            int port = defaultPort;

            if (parts.Length == 2)
            {
                port = int.Parse(parts[1]);
                Throw.IfOutOfRange("port", port, IPEndPoint.MinPort, IPEndPoint.MaxPort);
            }

            IPAddress address;

            if (!IPAddress.TryParse(parts[0], out address))
            {
                address = Dns.GetHostAddresses(parts[0]).First(a => a.AddressFamily == AddressFamily.InterNetwork);
            }

            return new IPEndPoint(address, port);
        }
    }
}
