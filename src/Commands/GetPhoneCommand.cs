using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using Eldenia.Bugle.Agent.Devices;
using Eldenia.Bugle.Agent.Resources;
using Eldenia.Bugle.Agent.Devices.Cisco;

namespace Eldenia.Bugle.Agent.Commands
{
    public class GetPhoneCommand : Command
    {
        #region Fields

        private IPAddress address;
        private string pattern;
        private ConfigPatternType patternType;
        #endregion

        #region Ctors
    
        public GetPhoneCommand(GetOptions options)
        {
            if(options.Arguments.Count < 2)
            {
                throw new ArgumentException(CommandHelp.GetPhone);
            }

            address = IPAddress.Parse(options.Arguments[1]);
            pattern = options.GetOptionalArgument(2, null);
            patternType = options.PatternType;
            impl = GetPhoneConfig;            
        }

        #endregion

        #region Methods

        private void GetPhoneConfig()
        {
            XmlDocument config = DeviceConfigCache.Instance[address];
            string reply;

            if (config == null)
            {
                WarnLengthyOperationStarted();
                SpaConfigFetcher configFetcher = new SpaConfigFetcher(address, false);
                configFetcher.DoAction();

                if (configFetcher.Error != null)
                {
                    OnReply(configFetcher.Error.Message);
                    return;
                }

                config = configFetcher.SpaConfig;
                DeviceConfigCache.Instance[address] = config;
            }

            if (string.IsNullOrEmpty(pattern))
            {
                reply = config.Beautify();
            }
            else
            {
                string expression = GetXPathExpression();
                XmlNodeList nodes = config.SelectNodes(expression);

                if (nodes.Count == 0)
                {
                    reply = string.Format("Nothing matches the '{0}' xpath expression.", expression);
                }
                else
                {
                    StringBuilder builder = new StringBuilder();

                    foreach (XmlNode node in nodes)
                    {
                        builder.AppendLine();
                        builder.Append(node.OuterXml);
                    }

                    reply = builder.ToString();
                }
            }

            OnReply(reply);
        }

        private string GetXPathExpression()
        {
            switch(patternType)
            {
                case ConfigPatternType.Default:
                    return string.Format("//*[contains(translate({0}, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz'),'{1}')]", "local-name()", pattern);

                case ConfigPatternType.XPath:
                    return pattern;

                case ConfigPatternType.Group:
                    return string.Format("//*[contains(translate({0}, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz'),'{1}')]", "@group", pattern);

                case ConfigPatternType.UA:
                    return string.Format("//*[contains(translate({0}, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz'),'{1}')]", "@ua", pattern);

                default:
                    throw new ArgumentException("patternType");
            }
        }

        #endregion
    }
}
