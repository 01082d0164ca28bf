/*
 * Five table entry kinds with explicit values 0 to 4, with Nothing as zero.
 */
namespace Eldenia.Bugle.Agent.Network
{
    public enum IPNetEntryType
    {
        Nothing = 0,
        Other   = 1,
        Invalid = 2,
        Dynamic = 3,
        Static  = 4,
    }
}
