/*
 * Contract for a runnable command: a single parameterless Execute that returns nothing.
 */
namespace Eldenia.Bugle.Agent.Commands
{
    public interface ICommand
    {
        void Execute();
    }
}
