namespace Eldenia.Bugle.Agent.Commands
{
    using System;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Reflection;
    using System.Text;
    using Eldenia.Bugle.Agent.Devices;
    using Eldenia.Bugle.Agent.Network;

    using Networking = System.Net.NetworkInformation;

    internal class ShowCommand : Command
    {
        public ShowCommand(Options options)
        {
            switch (options.Command)
            {
                case "hostname":
                    impl = ShowHostname;
                    break;
                case "network":
                case "networks":
                    impl = ShowNetwork;
                    break;
                case "arp":
                    impl = ShowNetEntries;
                    break;
                case "cache":
                    impl = ShowDeviceConfigCache;
                    break;
                case "version":
                    impl = ShowVersion;
                    break;
                default:
                    throw new ArgumentException(Agent.Resources.CommandHelp.Show);
            }
        }

        private void ShowDeviceConfigCache()
        {
            var cache = DeviceConfigCache.Instance.GetItems();

            if (cache.IsNullOrEmpty())
            {
                OnReply("Device configuration cache is empty.");
                return;
            }

            var sb = new StringBuilder();

            foreach (var item in cache)
            {
                sb.AppendLine();
                sb.Append(item.Key);
            }

            OnReply(sb.ToString());
        }

        private void ShowHostname()
        {
            OnReply(Environment.MachineName);
        }

        private void ShowNetEntries()
        {
            var entries = IPNetTable.GetLocalEntries().Union(IPNetTable.GetArpEntries());
            var sb = new StringBuilder();

            foreach (var item in entries)
            {
                sb.AppendLine();

                sb.AppendFormat("{0,-15}", item.Address);
                sb.Append("   ");
                sb.Append(string.Join("-", item.Mac.GetAddressBytes().Select(b => b.ToString("X2")).ToArray()));
                sb.Append("   ");
                sb.Append(item.Type.ToString());
            }

            OnReply(sb.ToString());
        }

        private void ShowNetwork()
        {
            var networks = NetworkInformation.GetActiveNetworks().ToList();

            if (networks.IsNullOrEmpty())
            {
                throw new ApplicationException("No active network connections were found :(");
            }

            var sb = new StringBuilder();

            foreach (var network in networks)
            {
                sb.AppendLine();
                sb.Append(network.Address);
                sb.Append(" / ");
                sb.Append(network.Mask.ToString());
            }

            OnReply(sb.ToString());
        }

        private void ShowVersion()
        {
            var version = Assembly
                .GetExecutingAssembly()
                .GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)
                .Cast<AssemblyInformationalVersionAttribute>()
                .Single().InformationalVersion;

            OnReply(version);
        }
    }
}
