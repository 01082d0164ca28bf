using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Eldenia.Bugle.Agent.Commands
{
    public class HistoryCommand : Command
    {
        #region Fields

        private int itemIndex;
        private HistoryOptions options;
        private static System.Collections.Generic.SynchronizedCollection<string> history
            = new System.Collections.Generic.SynchronizedCollection<string>();

        #endregion

        #region Ctors

        public HistoryCommand(HistoryOptions options)
        {
            this.options = options;
            
            if (this.options.ListHistory)
            {
                impl = ListHistory;
                itemIndex = int.MaxValue;
            }
            else
            {
                impl = ExecuteHistory;
                itemIndex = 1;
            }

            if (this.options.Arguments.Count != 0)
            {
                itemIndex = int.Parse(this.options.Arguments[0]);
                Throw.IfOutOfRange("index", itemIndex, 1, History.Count);
            }
        }

        #endregion

        #region Properties

        public static System.Collections.Generic.IList<string> History
        {
            get { return history; }
        }

        #endregion

        #region Methods

        public void ExecuteHistory()
        {
            string[] commands = GetHistory();

            if (commands.Length == 0)
            {
                OnReply("The command history is empty.");
                return;
            }

            Processor processor = new Processor(commands[itemIndex - 1], false);
            processor.Reply += OnReply;
            processor.Execute();
        }

        private static string[] GetHistory()
        {
            lock (History)
            {
                return History.Reverse().ToArray();
            }
        }

        private void ListHistory()
        {
            string[] commands = GetHistory();

            if (commands.Length == 0)
            {
                OnReply("The command history is empty.");
                return;
            }

            commands = commands.Take(Math.Min(itemIndex, commands.Length)).ToArray();

            int i = 0;
            StringBuilder builder = new StringBuilder();
            foreach (string command in commands)
            {
                builder.AppendLine();
                builder.AppendFormat("{0,3:G}: ", ++i);
                builder.Append(command);
            }

            OnReply(builder.ToString());
        }

        #endregion
    }

}
