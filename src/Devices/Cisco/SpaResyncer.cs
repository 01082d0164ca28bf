/*
 * Tells a phone to resync by sending a GET to the configured template URL filled with the phone
 * address. The base class calls DoWebAction, which ignores firstPass. A non-empty path becomes the
 * query string: it is resolved against the phone's own provisioning authority when it is not a
 * full URL, forced to https unless a scheme was written, and any @self in it is replaced by this
 * machine's address.
 */
using System;
using System.Linq;
using NLog;
using System.Net;
using System.Xml;

namespace Eldenia.Bugle.Agent.Devices.Cisco
{
    internal class SpaResyncer : SpaLoginAwareAction
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Optional resync target; null or empty sends the bare template URL.
        /// </summary>
        private string path;

        public SpaResyncer(IPAddress address, string path)
            : base(address)
        {
            this.path = path;
        }

        protected override string DoWebAction(bool firstPass)
        {
            return ExecuteGetRequest(BuildResyncUrl());
        }

        /// <summary>
        /// SPA series phones only allow "self" of "@self" in the query.
        /// Otherwise you end up with an error 
        /// “Provisioning authority not set due to illegal resync command! Resync Verification Failed!”
        /// </summary>
        /// <remarks>
        /// As well, a phone has to have been resynced from its default
        /// provisioning authority for "self" to work.  See page 124 of SPA303
        /// user guide
        /// </remarks>
        private string AcquireProvisioningAuthority()
        {
            // Reads the phone's current configuration; an error from that fetch is rethrown, so
            // the resync fails instead of building a URL without an authority.
            SpaConfigFetcher fetcher = new SpaConfigFetcher(Address, false);

            fetcher.DoAction();

            if (fetcher.Error != null)
            {
                throw fetcher.Error;
            }

            XmlNode profileRuleNode = fetcher.SpaConfig.SelectSingleNode("//Profile_Rule");

            string rule = profileRuleNode.InnerText.Trim();

            if (!rule.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                && !rule.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                rule = "https://" + rule;
            }

            Uri profileRule = new Uri(rule);
            return profileRule.GetLeftPart(UriPartial.Authority);
        }

        private string BuildResyncUrl()
        {
            string resyncUrl = string.Format(Properties.Settings.Default.UrlResyncT, Address);
            if (String.IsNullOrEmpty(path))
            {
                return resyncUrl;
            }

            UriBuilder builder;

            try
            {
                builder = new UriBuilder(path);
            }
            catch (UriFormatException)
            {
                // Reached when path does not parse as a URL on its own, so it is treated as
                // relative to the authority read from the phone.
                builder = new UriBuilder(AcquireProvisioningAuthority() + path);
            }

            // if they didn't provide it, upgrade to https
            if (builder.Scheme != Uri.UriSchemeHttps
                && !path.StartsWith(builder.Scheme))
            {
                // http's default port 80 is dropped, so https uses its own
                if (builder.Uri.IsDefaultPort)
                {
                    builder.Port = -1;
                }
                builder.Scheme = Uri.UriSchemeHttps;
            }

            // force http or https urls
            if (builder.Scheme != Uri.UriSchemeHttps && builder.Scheme != Uri.UriSchemeHttp)
            {
                throw new ArgumentException("Unexpected URL scheme. Only 'http' or 'https' are allowed.");
            }

            // map the query
            if (!String.IsNullOrEmpty(builder.Query)
                && builder.Query.IndexOf("@self", StringComparison.OrdinalIgnoreCase) != -1)
            {
                // get the local host address that will be used to access the target device
                IPAddress address = Network.NetworkInformation.GetSelfAddress();
                // Query includes its leading '?' and the setter adds one back, so Substring(1)
                // prevents a doubled '?'.
                builder.Query = builder.Query.Replace("@self", address.ToString()).Substring(1);
            }

            return string.Concat(resyncUrl, "?", builder.ToString());
        }

    }
}
