/*
 * Builds an IPHostEntry from a name, address text or IPAddress. It uses DNS when DNS answers, and
 * otherwise a one-address entry whose HostName is the input text. When the input is an address,
 * the entry's first address is forced to be that address, so GetAddress returns what the caller
 * gave.
 */
using System;
using System.Net;

namespace Eldenia.Bugle.Agent.Network
{
    public static class HostEntryFactory
    {
        public static IPHostEntry Create(string hostOrAddress)
        {
            Throw.IfNullOrEmpty("hostOrAddress", hostOrAddress);

            IPAddress address = null;
            // address stays null for host names, and it decides both the failure handling and the
            // address override below.
            IPAddress.TryParse(hostOrAddress, out address);

            IPHostEntry info;

            try
            {
                info = Dns.GetHostEntry(hostOrAddress);
            }
            catch (Exception)
            {
                if (address == null) // if it might be an IP address treat it as one
                {
                    throw;
                }

                info = null;
            }

            if (info == null)
            {
                info = new IPHostEntry();
                info.HostName = hostOrAddress;
                info.AddressList = new IPAddress[] { address };
            }
            else if (address != null && !info.GetAddress().Equals(address))
            {
                info.AddressList = new IPAddress[] { address };
            }

            return info;
        }

        public static IPHostEntry Create(IPAddress address)
        {
            IPHostEntry info;

            try
            {
                // Lookup failures are swallowed here; the fallback HostName equals the address
                // text, which GetNiceHostName shows as a bare address.
                info = Dns.GetHostEntry(address);
            }
            catch (Exception)
            {
                info = null;
            }

            if (info == null)
            {
                info = new IPHostEntry();
                info.HostName = address.ToString();
                info.AddressList = new IPAddress[] { address };
            }
            else if (!info.GetAddress().Equals(address))
            {
                info.AddressList = new IPAddress[] { address };
            }

            return info;
        }
    }
}
