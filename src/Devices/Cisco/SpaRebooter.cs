using System.Net;
using Eldenia.Bugle.Agent.Properties;

namespace Eldenia.Bugle.Agent.Devices.Cisco
{
    /// <summary>
    /// Tells an SPA device to reboot.
    /// </summary>
    public class SpaRebooter : SpaLoginAwareAction
    {
        public SpaRebooter(IPAddress address)
            : base(address)
        {
        }

        protected override string DoWebAction(bool firstPass)
        {
            return ExecuteGetRequest(string.Format(Settings.Default.UrlRebootT, Address));
        }
    }
}
