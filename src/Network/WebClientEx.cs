using System;
using System.Net;

namespace Eldenia.Bugle.Agent.Network
{
    public class WebClientEx : WebClient
    {
        #region Ctors

        public WebClientEx()
            : this(60000)
        {
        }

        public WebClientEx(int timeout)
        {
            Timeout = timeout;
        }

        #endregion

        #region Properties

        public int Timeout { get; set; }

        #endregion

        #region Methods

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            if (request != null)
            {
                request.Timeout = Timeout;
            }
            return request;
        }

        #endregion
    }
}
