/*
 * Opens the first command argument as a web page through Process.Start. Text that has no http or
 * https prefix is given an http one first.
 */
namespace Eldenia.Bugle.Agent.Commands
{
    using System;
    using System.Diagnostics;

    using Eldenia.Bugle.Agent.Resources;

    public class WebCommand : Command
    {
        private string target;

        public WebCommand(WebOptions options)
        {
            if (options.Arguments.Count < 1)
            {
                throw new ArgumentException(CommandHelp.Web);
            }

            this.target = options.Arguments[0];
            this.impl = this.OpenWebPage;
        }

        private string NormalizeUrl(string url)
        {
            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                url = "http://" + url;
            }

            return url;
        }

        private void OpenWebPage()
        {
            Process.Start(NormalizeUrl(this.target));
        }
    }
}
