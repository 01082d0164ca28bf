namespace Eldenia.Bugle.Agent.Commands
{
    using System;
    using Agent.Properties;

    public class SetCommand : Command
    {
        private TimeSpan timeout;

        public SetCommand(Options options)
        {
            if (options.Arguments.Count < 3)
            {
                throw new ArgumentException(Agent.Resources.CommandHelp.SetTimeout);
            }

            switch (options.SubCommand)
            {
                case "http":
                    impl = SetHttpTimeout;
                    break;
                case "icmp":
                    impl = SetIcmpTimeout;
                    break;
                default:
                    throw new ArgumentException(Agent.Resources.CommandHelp.SetTimeout);
            }

            timeout = TimeSpan.FromSeconds(int.Parse(options.Arguments[2]));
        }

        private void ReplyChanged(string param, TimeSpan original, TimeSpan value)
        {
            DoReply("Parameter '{0}' changed from '{1}' to '{2}'.", param, (int)original.TotalSeconds, (int)value.TotalSeconds);
        }

        private void SetHttpTimeout()
        {
            var original = Settings.Default.HttpTimeout;

            if ((timeout < Settings.Default.HttpTimeoutMinimum) || (timeout > Settings.Default.HttpTimeoutMaximum))
            {
                ThrowRangeException("http", Settings.Default.HttpTimeoutMinimum, Settings.Default.HttpTimeoutMaximum);
            }
            else
            {
                Settings.Default.HttpTimeout = timeout;
            }

            ReplyChanged("http", original, timeout);
        }

        private void SetIcmpTimeout()
        {
            var original = Settings.Default.IcmpTimeout;

            if ((timeout < Settings.Default.IcmpTimeoutMinimum) || (timeout > Settings.Default.IcmpTimeoutMaximum))
            {
                ThrowRangeException("icmp", Settings.Default.IcmpTimeoutMinimum, Settings.Default.IcmpTimeoutMaximum);
            }
            else
            {
                Settings.Default.IcmpTimeout = timeout;
            }

            ReplyChanged("icmp", original, timeout);
        }

        private void ThrowRangeException(string param, TimeSpan min, TimeSpan max)
        {
            throw new ArgumentOutOfRangeException(string.Format("The value '{0}' is outside the allowable range of '{1}'-'{2}'.", param, (int)min.TotalSeconds, (int)max.TotalSeconds));
        }
    }
}
