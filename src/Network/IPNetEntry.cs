using System.Net;
using System.Net.NetworkInformation;

namespace Eldenia.Bugle.Agent.Network
{
    /// <summary>
    /// An IPv4 address with the physical address it is bound to.
    /// </summary>
    public class IPNetEntry
    {
        public IPNetEntry()
        {
            Mac = PhysicalAddress.None;
        }

        public IPAddress Address { get; set; }

        public PhysicalAddress Mac { get; set; }

        public IPNetEntryType Type { get; set; }
    }
}
