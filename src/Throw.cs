using System;

namespace Eldenia.Bugle.Agent
{
    /// <summary>
    /// Argument checks that throw with a message naming the option.
    /// </summary>
    public static class Throw
    {
        public static void IfOutOfRange(string name, int value, int min, int max)
        {
            if (value < min || value > max)
            {
                throw new ArgumentOutOfRangeException(name, value, string.Format("The value of '{0}' must be in the range {1}-{2}.", name, min, max));
            }
        }

        public static void IfNullOrEmpty(string name, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException(string.Format("The value of '{0}' cannot be null or empty.", name), name);
            }
        }
    }
}
