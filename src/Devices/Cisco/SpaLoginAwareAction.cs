using System;
using System.Net;
using Eldenia.Bugle.Agent.Network;

namespace Eldenia.Bugle.Agent.Devices.Cisco
{
    /// <summary>
    /// A web action on an SPA device; what fails is kept in <see cref="WebBasedAction.Error"/>.
    /// </summary>
    public abstract class SpaLoginAwareAction : WebBasedAction
    {
        protected SpaLoginAwareAction(IPAddress address)
            : base(address)
        {
        }

        public void DoAction()
        {
            try
            {
                DoWebAction(true);
            }
            catch (Exception e)
            {
                Error = e;
            }
        }

        protected abstract string DoWebAction(bool firstPass);
    }
}
