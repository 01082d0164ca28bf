using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Xml;

namespace Eldenia.Bugle.Agent.Devices
{
    /// <summary>
    /// Keeps the configuration fetched from each device, by the device's address.
    /// </summary>
    public sealed class DeviceConfigCache
    {
        public static readonly DeviceConfigCache Instance = new DeviceConfigCache();

        private readonly ConcurrentDictionary<IPAddress, XmlDocument> items = new ConcurrentDictionary<IPAddress, XmlDocument>();

        private DeviceConfigCache()
        {
        }

        /// <summary>
        /// Gets the cached configuration, or null when none; setting null drops it.
        /// </summary>
        public XmlDocument this[IPAddress address]
        {
            get
            {
                XmlDocument config;
                items.TryGetValue(address, out config);
                return config;
            }

            set
            {
                if (value == null)
                {
                    XmlDocument removed;
                    items.TryRemove(address, out removed);
                }
                else
                {
                    items[address] = value;
                }
            }
        }

        public IEnumerable<KeyValuePair<IPAddress, XmlDocument>> GetItems()
        {
            return items.ToArray();
        }
    }
}
