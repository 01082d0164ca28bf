/*
 * Names four pattern kinds with fixed values 0 to 3, with Default as zero.
 */
namespace Eldenia.Bugle.Agent.Commands
{
    public enum ConfigPatternType
    {
        Default = 0,

        XPath = 1,

        Group = 2,

        UA = 3,
    }
}
