using System;
using System.Text;
using System.Net;

namespace Eldenia.Bugle.Agent.Network
{
    public class SyslogMessageEventArgs : EventArgs
    {
        #region Ctors
        
        public SyslogMessageEventArgs(IPEndPoint endpoint, Byte[] datagram)
        {
            if (endpoint == null)
            {
                throw new ArgumentNullException("endpoint");
            }

            if (datagram == null)
            {
                throw new ArgumentNullException("datagram");
            }

            if (datagram.Length == 0)
            {
                throw new ArgumentException("datagram");
            }

            this.Endpoint = endpoint;
            this.Datagram = datagram;
        }

        #endregion

        #region Properties

        public Byte[] Datagram { get; private set; }

        public IPEndPoint Endpoint { get; private set; }

        #endregion

        #region Methods

        public string GetMessage()
        {
            return Encoding.ASCII.GetString(Datagram);
        }

        #endregion
    }
}
