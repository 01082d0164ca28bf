/*
 * Builds an ICommand from state the factory already holds, because CreateCommand takes no
 * arguments.
 */
namespace Eldenia.Bugle.Agent.Commands
{
    public interface ICommandFactory
    {
        ICommand CreateCommand();
    }
}
