using System.Net;

namespace Eldenia.Bugle.Agent.Network
{
    /// <summary>
    /// Contains extensions that assist with presentation of network hosts.
    /// </summary>
    public static class IPHostEntryExtensions
    {
        public static IPAddress GetAddress(this IPHostEntry entry)
        {
            return entry.AddressList[0];
        }

        public static string GetNiceHostName(this IPHostEntry entry)
        {
            // look at the first entry, should be same for all..
            string address = GetAddress(entry).ToString();

            if (entry.HostName != address)
            {
                return string.Format("{0} [{1}]", entry.HostName, address);
            }

            return address;
        }
    }
}
