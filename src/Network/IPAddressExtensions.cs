using System.Net;

namespace Eldenia.Bugle.Agent.Network
{
    public static class IPAddressExtensions
    {
        /// <summary>
        /// Returns the address that follows <paramref name="address"/>, carrying into the higher bytes.
        /// </summary>
        public static IPAddress Increment(this IPAddress address)
        {
            byte[] bytes = address.GetAddressBytes();

            for (int i = bytes.Length - 1; i >= 0 && ++bytes[i] == 0; i--)
            {
            }

            return new IPAddress(bytes);
        }
    }
}
