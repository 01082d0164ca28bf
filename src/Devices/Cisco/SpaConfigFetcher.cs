using System.Net;
using System.Xml;
using Eldenia.Bugle.Agent.Properties;

namespace Eldenia.Bugle.Agent.Devices.Cisco
{
    /// <summary>
    /// Gives the configuration of an SPA device: the cached one, unless a refetch is asked for
    /// or none is cached, else the one fetched from the device, which is then cached.
    /// </summary>
    public class SpaConfigFetcher : SpaLoginAwareAction
    {
        private readonly bool refetch;

        public SpaConfigFetcher(IPAddress address, bool refetch)
            : base(address)
        {
            this.refetch = refetch;
        }

        public XmlDocument SpaConfig { get; private set; }

        protected override string DoWebAction(bool firstPass)
        {
            SpaConfig = refetch ? null : DeviceConfigCache.Instance[Address];

            if (SpaConfig != null)
            {
                return null;
            }

            string response = ExecuteGetRequest(string.Format(Settings.Default.UrlConfigT, Address));

            if (Error == null)
            {
                var config = new XmlDocument();
                config.LoadXml(response);
                SpaConfig = config;
                DeviceConfigCache.Instance[Address] = config;
            }

            return response;
        }
    }
}
