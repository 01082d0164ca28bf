namespace Eldenia.Bugle.Agent.Commands
{
    using System;
    using System.Net;

    using Eldenia.Bugle.Agent.Devices;
    using Eldenia.Bugle.Agent.Devices.Cisco;
    using Eldenia.Bugle.Agent.Network;

    public class RebootCommand : Command
    {
        private readonly IPHostEntry target;

        public RebootCommand(Options options)
        {
            if (options.Arguments.Count < 1)
            {
                throw new ArgumentException(Agent.Resources.CommandHelp.Reboot);
            }

            target = HostEntryFactory.Create(options.Arguments[0]);

            impl = RebootDevice;
        }

        private void RebootDevice()
        {
            var spaRebooter = new SpaRebooter(target.GetAddress());

            spaRebooter.DoAction();

            if (spaRebooter.Error == null)
            {
                DeviceConfigCache.Instance[target.GetAddress()] = null;

                OnReply("God Save The Queen!");
                return;
            }

            OnReply(spaRebooter.Error.Message);
        }
    }
}
