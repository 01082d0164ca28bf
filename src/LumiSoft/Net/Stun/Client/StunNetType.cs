/*
 * NAT and firewall classes a STUN client can report, ranging from blocked UDP to symmetric NAT.
 */
namespace LumiSoft.Net.Stun.Client
{
    public enum StunNetType
    {
        UdpBlocked = 0,
        OpenInternet = 1,
        SymmetricUdpFirewall = 2,
        FullCone = 3,
        RestrictedCone = 4,
        PortRestrictedCone = 5,
        Symmetric = 6,
    }
}
