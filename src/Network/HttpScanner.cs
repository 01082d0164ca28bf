using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Eldenia.Bugle.Agent.Properties;

namespace Eldenia.Bugle.Agent.Network
{
    /// <summary>
    /// Sends an HTTP request to each address at once.
    /// </summary>
    public class HttpScanner
    {
        private readonly IEnumerable<IPAddress> addresses;

        public HttpScanner(IEnumerable<IPAddress> addresses)
        {
            this.addresses = addresses;
        }

        /// <summary>
        /// The addresses that answered over HTTP, whatever the status.
        /// </summary>
        public IEnumerable<IPAddress> Result { get; private set; }

        public void Scan()
        {
            int timeout = (int)Settings.Default.HttpTimeout.TotalMilliseconds;

            var requests = addresses.Select(address => Task.Run(() =>
            {
                using (var client = new WebClientEx(timeout))
                {
                    try
                    {
                        client.DownloadData(string.Format("http://{0}/", address));
                    }
                    catch (WebException e) when (e.Response != null)
                    {
                    }
                    catch (WebException)
                    {
                        return null;
                    }

                    return address;
                }
            })).ToArray();

            Task.WaitAll(requests);

            Result = requests.Select(r => r.Result).Where(a => a != null).ToList();
        }
    }
}
