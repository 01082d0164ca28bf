/*
 * Stand-in for the LumiSoft STUN client's result (outside code, not served by the registries):
 * only what the agent calls.
 */
namespace LumiSoft.Net.Stun.Client
{
    using System.Net;

    public class StunResult
    {
        public StunResult(StunNetType netType, IPEndPoint publicEndPoint)
        {
            NetType = netType;
            PublicEndPoint = publicEndPoint;
        }

        public StunNetType NetType { get; private set; }

        public IPEndPoint PublicEndPoint { get; private set; }
    }
}
