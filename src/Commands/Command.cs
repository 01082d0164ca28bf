using CommandLine.Text;
using System;
using System.Threading;
using System.Windows.Forms;
using NLog;

namespace Eldenia.Bugle.Agent.Commands
{
    public abstract class Command : ICommand
    {
        #region Fields

        protected static Logger logger = LogManager.GetCurrentClassLogger();

        protected System.Action impl;

        private Thread thread;

        #endregion

        #region Ctors

        protected Command()
        {
        }

        #endregion

        #region Events

        public event EventHandler<CommandReplyEventArgs> Reply;
        
        #endregion

        #region Methods

        #region ICommand members

        public virtual void Execute()
        {
            if (impl == null)
            {
                throw new InvalidOperationException("Command is not initialized");
            }
            thread = new Thread(new ParameterizedThreadStart(ExecuteImpl));
            thread.Start(impl);
        }

        #endregion

        protected void DoReply(string format, params object[] args)
        {
            string reply = string.Format(format, args);
            OnReply(reply);
        }

        protected void OnReply(string reply)
        {
            OnReply(this, new CommandReplyEventArgs(reply));            
        }

        protected void OnReply(CommandReplyEventArgs args)
        {
            OnReply(this, args);            
        }

        protected void OnReply(object sender, CommandReplyEventArgs args)
        {
            if (Reply != null)
            {
                Reply(sender, args);
            }
        }

        protected void OnReply(Exception e)
        {
            logger.Error(e.Message);
            OnReply(e.Message);
        }

        protected void WarnLengthyOperationStarted()
        {
            OnReply("Okay. This operation may take some time. Be patient...");
        }

        protected void WarnLengthyOperationStarted(int seconds)
        {
            DoReply("Okay. This operation may take up to {0} seconds. Be patient...", seconds);
        }

        private void ExecuteImpl(object param)
        {
            Thread.CurrentThread.Name = "Command Action";

            try
            {
                ((System.Action)param)();
            }
            catch (Exception e)
            {
                OnReply(e);
            }
        }

        #endregion
    }

    public class CommandReplyEventArgs : EventArgs
    {
        #region Ctors

        public CommandReplyEventArgs(string reply)
        {
            Reply = reply;
        }

        #endregion

        #region Properties

        public string Reply { get; private set; }

        #endregion
    }
}
