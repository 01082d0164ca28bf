using System;
using System.Net;
using System.Text;
using System.IO;

namespace Eldenia.Bugle.Agent.Network
{
    public abstract class WebBasedAction
    {
        #region Ctors

        protected WebBasedAction(IPAddress address)
        {
            this.Address = address;
        }

        #endregion

        #region Properties

        public IPAddress Address { get; private set; }

        public Exception Error { get; protected set; }

        public HttpStatusCode StatusCode { get; protected set; }

        #endregion

        #region Method

        protected HttpWebResponse ExecuteGetRequest(Uri uri)
        {
            HttpWebResponse httpResponse = null;

            try
            {
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(uri);
                httpRequest.Method = "GET";
                httpRequest.ContentType = "text/xml; encoding='utf-8'";
                httpResponse = (HttpWebResponse)httpRequest.GetResponse();
                this.StatusCode = httpResponse.StatusCode;

                if (this.StatusCode != HttpStatusCode.OK)
                {
                    throw new WebException(string.Format("Unexpected status code '{0}' after request.", StatusCode));
                }
            }
            catch (Exception error)
            {
                this.Error = error;
            }

            return httpResponse;
        }

        protected string ExecuteGetRequest(string uri)
        {
            string response = null;
            HttpWebResponse httpResponse = ExecuteGetRequest(new Uri(uri));

            if (httpResponse != null)
            {
                try
                {
                    response = new StreamReader(httpResponse.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                }
                catch (Exception error)
                {
                    this.Error = error;
                }
                finally
                {
                    httpResponse.Close();
                }
            }

            return response;
        }

        #endregion
    }
}
