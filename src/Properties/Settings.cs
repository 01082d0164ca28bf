using System;
using System.Net;

namespace Eldenia.Bugle.Agent.Properties
{
    /// <summary>
    /// Run-time settings of the agent; 'set' commands change them while it runs.
    /// </summary>
    internal sealed class Settings
    {
        public static Settings Default { get; } = new Settings();

        public string XmppUser { get; set; } = Environment.MachineName;

        public TimeSpan HttpTimeout { get; set; } = TimeSpan.FromSeconds(5);

        public TimeSpan HttpTimeoutMinimum { get; set; } = TimeSpan.FromSeconds(1);

        public TimeSpan HttpTimeoutMaximum { get; set; } = TimeSpan.FromSeconds(60);

        public TimeSpan IcmpTimeout { get; set; } = TimeSpan.FromSeconds(1);

        public TimeSpan IcmpTimeoutMinimum { get; set; } = TimeSpan.FromSeconds(1);

        public TimeSpan IcmpTimeoutMaximum { get; set; } = TimeSpan.FromSeconds(10);

        public IPEndPoint StunServer { get; set; } = new IPEndPoint(IPAddress.Loopback, 3478);

        public string UrlConfigT { get; set; } = "http://{0}/admin/spacfg.xml";

        public string UrlRebootT { get; set; } = "http://{0}/admin/reboot";

        public string UrlResyncT { get; set; } = "http://{0}/admin/resync";
    }
}
