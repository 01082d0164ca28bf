using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Eldenia.Bugle.Agent.Network
{
    public static class NetworkInformation
    {
        /// <summary>
        /// Returns each IPv4 network of the interfaces that are up and are not loopback.
        /// </summary>
        public static IEnumerable<IPNetworkAddress> GetActiveNetworks()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(i => i.OperationalStatus == OperationalStatus.Up && i.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(i => i.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(a => new IPNetworkAddress(a.Address, a.IPv4Mask))
                .ToList();
        }

        /// <summary>
        /// Returns the address of this machine that devices on its networks reach.
        /// </summary>
        public static IPAddress GetSelfAddress()
        {
            return GetActiveNetworks().Select(n => n.Address).DefaultIfEmpty(IPAddress.Loopback).First();
        }
    }
}
