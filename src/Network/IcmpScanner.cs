using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Eldenia.Bugle.Agent.Properties;

namespace Eldenia.Bugle.Agent.Network
{
    /// <summary>
    /// Pings every address of a network at once.
    /// </summary>
    public class IcmpScanner
    {
        private readonly IPNetworkAddress network;

        public IcmpScanner(IPNetworkAddress network)
        {
            this.network = network;
        }

        /// <summary>
        /// The addresses that answered, with their replies.
        /// </summary>
        public IDictionary<IPAddress, PingReply> Result { get; private set; }

        public void Scan()
        {
            int timeout = (int)Settings.Default.IcmpTimeout.TotalMilliseconds;

            var pings = network.ToAddressRange().ToList().Select(address => Task.Run(() =>
            {
                using (var ping = new Ping())
                {
                    return ping.Send(address, timeout);
                }
            })).ToArray();

            Task.WaitAll(pings);

            Result = pings.Select(p => p.Result)
                .Where(r => r.Status == IPStatus.Success)
                .ToDictionary(r => r.Address, r => r);
        }
    }
}
