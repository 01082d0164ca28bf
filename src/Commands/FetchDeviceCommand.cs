using System;
using System.Linq;
using Eldenia.Bugle.Agent.Network;
using Eldenia.Bugle.Agent.Resources;
using System.Net;
using Eldenia.Bugle.Agent.Devices;
using System.IO;
using Eldenia.Bugle.Agent.Devices.Cisco;

namespace Eldenia.Bugle.Agent.Commands
{
    public class FetchDeviceCommand : Command
    {
        #region Fields

        private bool refetch;
        private IPHostEntry target;

        #endregion

        #region Ctors

        public FetchDeviceCommand(FetchOptions options)
        {
            if(options.Arguments.Count < 2)
            {
                throw new ArgumentException(CommandHelp.FetchDevice);
            }

            this.target = HostEntryFactory.Create(options.Arguments[1]);
            this.refetch = options.IsForce;
            this.impl = FetchPhone;
        }

        #endregion

        #region Methods

        private void FetchPhone()
        {
            if (DeviceConfigCache.Instance[target.GetAddress()] != null && !refetch)
            {
                DoReply(
                    "Configuration from '{0}' has been already fetched. Use '--force' to fetch it anew.", 
                    target.GetNiceHostName());
                return;
            }

            WarnLengthyOperationStarted();
            SpaConfigFetcher configFetcher = new SpaConfigFetcher(target.GetAddress(), refetch);
            configFetcher.DoAction();

            if (configFetcher.Error != null)
            {
                OnReply(configFetcher.Error.Message);
            }
            else
            {
                DoReply(
                    "Configuration from '{0}' has been successfully fetched. Now use 'get phone' command to query configuration details.",
                    target.GetNiceHostName());
            }
        }

        #endregion
    }
}
