using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Net;
using NLog;

namespace Eldenia.Bugle.Agent.Network
{
    public class SyslogServer
    {
        #region Fields

        private UdpClient client;
        private Thread listener;

        private static Logger logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Ctors

        public SyslogServer()
        {
            Port = 514;
        }

        #endregion

        #region Events

        public event EventHandler Listen;

        public event EventHandler<SyslogMessageEventArgs> Message;

        #endregion

        #region Properties

        public bool IsRunning
        {
            get { return listener != null; }
        }

        public int Port { get; private set; }

        #endregion

        #region Methods

        public void Start()
        {
            if (IsRunning)
            {
                throw new InvalidOperationException("Syslog server is already started");
            }

            client = new UdpClient(Port);
            listener = new Thread(DoListen);
            listener.Start();
        }

        public void Stop()
        {
            if (IsRunning)
            {
                listener.Abort();
                listener = null;
                client.Close();
                client = null;
            }
            else
            {
                throw new InvalidOperationException("Syslog server is not running");
            }
        }

        #endregion

        #region Utility Methods

        private void DoListen(Object param)
        {
            OnListen();

            while (this.IsRunning)
            {
                try
                {
                    IPEndPoint endpoint = new IPEndPoint(IPAddress.Any, 0);
                    Byte[] datagram = client.Receive(ref endpoint);

                    OnMessage(new SyslogMessageEventArgs(endpoint, datagram));
                }
                catch (Exception e)
                {
                    logger.Error(e.Message);
                }
            }
        }

        private void OnListen()
        {
            Listen?.Invoke(this, EventArgs.Empty);
        }

        private void OnMessage(SyslogMessageEventArgs args)
        {
            Message?.Invoke(this, args);
        }

        #endregion
    }

}
