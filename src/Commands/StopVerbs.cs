namespace Eldenia.Bugle.Agent.Commands
{
    /// <summary>
    /// Aggregates all verb options used to stop a currently executing command.
    /// </summary>
    public static class StopVerbs
    {
        public const string Abort = "abort";
        public const string Break = "break";
        public const string Interrupt = "interrupt";
        public const string Kill = "kill";
        public const string Shutdown = "shutdown";
        public const string Stop = "stop";
        public const string Terminate = "terminate";

        public static bool IsStopVerb(string verb)
        {
            if (string.IsNullOrEmpty(verb))
            {
                return false;
            }

            verb = verb.ToLowerInvariant();

            return verb == Stop
                || verb == Abort
                || verb == Break
                || verb == Kill
                || verb == Shutdown
                || verb == Terminate
                || verb == Interrupt;
        }
    }
}
