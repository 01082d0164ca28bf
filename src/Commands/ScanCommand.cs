namespace Eldenia.Bugle.Agent.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Text;

    using Agent.Properties;

    using Eldenia.Bugle.Agent.Network;

    using Networking = System.Net.NetworkInformation;

    /// <summary>
    /// Scans IP subnet for HTTP capable devices.
    /// </summary>
    public class ScanCommand : Command
    {
        private readonly IPNetworkAddress target;

        public ScanCommand(Options options)
        {
            if (options.Arguments.Count < 1)
            {
                throw new ArgumentException(Agent.Resources.CommandHelp.Scan);
            }

            switch (options.Command)
            {
                case "http":
                    impl = ScanHttp;
                    break;
                case "icmp":
                    impl = ScanIcmp;
                    break;
                default:
                    throw new ArgumentException(Agent.Resources.CommandHelp.Scan);
            }

            if (options.Arguments.Count > 1)
            {
                target = IPNetworkAddress.Parse(options.Arguments[1]);
            }
        }

        private List<IPNetworkAddress> GetTargetNetworks()
        {
            var networks = new List<IPNetworkAddress>();

            if (target != null)
            {
                networks.Add(target);
            }
            else
            {
                networks.AddRange(NetworkInformation.GetActiveNetworks());
            }

            return networks;
        }

        private void ScanHttp()
        {
            WarnLengthyOperationStarted((int)Settings.Default.HttpTimeout.TotalSeconds);

            var addresses = new List<IPAddress>();

            foreach (var network in GetTargetNetworks())
            {
                var scanner = new IcmpScanner(network);

                scanner.Scan();

                addresses.AddRange(scanner.Result.Select(p => p.Key));
            }

            var http = new HttpScanner(addresses);

            http.Scan();

            var httpEnabledAddresses = http.Result.ToList();

            if (httpEnabledAddresses.IsNullOrEmpty())
            {
                OnReply("No HTTP enabled devices were found :(");
                return;
            }

            var ipmacAddresses = IPNetTable.GetLocalEntries().Union(IPNetTable.GetArpEntries()).ToList();
            var sb = new StringBuilder();

            foreach (var address in httpEnabledAddresses)
            {
                sb.AppendLine();
                sb.AppendFormat("{0,-15}", address);
                sb.Append("   ");

                var ipmac = ipmacAddresses.FirstOrDefault(e => e.Address.Equals(address));

                if (ipmac == null)
                {
                    ipmac = new IPNetEntry();
                }

                sb.Append(string.Join("-", ipmac.Mac.GetAddressBytes().Select(b => b.ToString("X2")).ToArray()));
            }

            OnReply(sb.ToString());
        }

        private void ScanIcmp()
        {
            WarnLengthyOperationStarted();

            var result = new Dictionary<IPAddress, PingReply>();

            foreach (var network in GetTargetNetworks())
            {
                var scanner = new IcmpScanner(network);

                scanner.Scan();

                result = result.Union(scanner.Result).ToDictionary(p => p.Key, p => p.Value);
            }

            if (result.IsNullOrEmpty())
            {
                OnReply("No hosts answering ICMP requests were found :(");
                return;
            }

            var sb = new StringBuilder();

            foreach (var p in result)
            {
                sb.AppendLine();
                sb.AppendFormat("{0,-15}", p.Key);
                sb.AppendFormat("  [{0,4:G} ms]", p.Value.RoundtripTime);
            }

            OnReply(sb.ToString());
        }
    }
}
