using System;
using System.Linq;
using System.Windows.Forms;
using System.Timers;
using Eldenia.Bugle.Agent.Properties;

namespace Eldenia.Bugle.Agent.Commands
{
    public class ExitCommand : Command
    {
        #region Fields

        private ExitOptions options;

        private System.Timers.Timer timer;

        #endregion

        #region Ctors

        public ExitCommand(ExitOptions options)
        {
            if (options.Arguments.Count < 1 || string.IsNullOrEmpty(options.Arguments[0]))
            {
                throw new ArgumentException(Resources.CommandHelp.Exit);
            }

            this.options = options;
            this.impl = ScheduleExit;
        }

        #endregion

        #region Members

        private void ExitApplication()
        {
            DoReply("Bugle instance {0} is exiting...", Settings.Default.XmppUser);
            Application.Exit();
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            ExitApplication();
        }

        private void ScheduleExit()
        {
            if (StringComparer.OrdinalIgnoreCase.Equals(options.Agent, Environment.MachineName))
            {
                if (options.Timeout != 0)
                {
                    DoReply("Bugle instance {0} is scheduled to exit in {1} seconds...", Settings.Default.XmppUser, options.Timeout);

                    timer = new System.Timers.Timer(options.Timeout * 1000);
                    timer.Elapsed += OnTimerElapsed;
                    timer.Enabled = true;
                    GC.KeepAlive(timer);
                }
                else
                {
                    ExitApplication();
                }
            }
        }
        #endregion
    }
}
