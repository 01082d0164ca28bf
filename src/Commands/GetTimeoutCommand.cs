using System;
using System.Linq;
using Eldenia.Bugle.Agent.Properties;
using Eldenia.Bugle.Agent.Resources;

namespace Eldenia.Bugle.Agent.Commands
{
    public class GetTimeoutCommand : Command
    {
        #region Ctors

        public GetTimeoutCommand(Options options)
        {
            if(options.Arguments.Count < 2)
            {
                throw new ArgumentException(CommandHelp.GetTimeout);
            }

            switch(options.SubCommand)
            {
                case "http":
                    impl = GetHttpTimeout;
                    break;

                case "icmp":
                    impl = GetIcmpTimeout;
                    break;

                default:
                    throw new ArgumentException(CommandHelp.GetTimeout);
            }
        }

        #endregion

        #region Methods

        private void GetHttpTimeout()
        {
            ReplyParam("http", Settings.Default.HttpTimeout);
        }

        private void GetIcmpTimeout()
        {
            ReplyParam("icmp", Settings.Default.IcmpTimeout);
        }

        private void ReplyParam(string param, TimeSpan value)
        {
            DoReply("'{0}' is '{1}'.", param, (int)value.TotalSeconds);
        }

        #endregion
    }
}
