namespace Eldenia.Bugle.Agent.Commands
{
    using System;
    using System.Net;

    using Eldenia.Bugle.Agent.Devices;
    using Eldenia.Bugle.Agent.Devices.Cisco;
    using Eldenia.Bugle.Agent.Network;

    public class ResyncCommand : Command
    {
        private string path;
        private readonly IPHostEntry target;

        public ResyncCommand(ResyncOptions options)
        {
            if (options.Arguments.Count < 1)
            {
                throw new ArgumentException(Agent.Resources.CommandHelp.Resync);
            }

            impl = ResyncDevice;

            target = HostEntryFactory.Create(options.Arguments[0]);

            path = options.GetOptionalArgument(1, null);

            switch (path)
            {
                case "debugon":
                case "syslogon":
                    path = @"/debugon.xml?syslog=@self";
                    break;
                case "debugoff":
                case "syslogoff":
                    path = @"/debugoff.xml";
                    break;
                default:
                    break;
            }
        }

        private void ResyncDevice()
        {
            var spaResyncer = new SpaResyncer(target.GetAddress(), path);

            spaResyncer.DoAction();

            if (spaResyncer.Error == null)
            {
                DeviceConfigCache.Instance[target.GetAddress()] = null;

                OnReply("God Save The Queen!");
                return;
            }

            OnReply(spaResyncer.Error.Message);
        }
    }
}
