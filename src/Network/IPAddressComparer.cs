using System;
using System.Collections.Generic;
using System.Net;

namespace Eldenia.Bugle.Agent.Network
{
    public class IPAddressComparer : IComparer<IPAddress>
    {
        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static readonly IPAddressComparer Instance = new IPAddressComparer();

        #region IComparer<IPAddress> Membres

        /// <summary>
        /// Compares the specified x.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns></returns>
        public int Compare(IPAddress x, IPAddress y)
        {
            // Reference check: the same object or two nulls give 0, and equal but distinct
            // addresses reach the byte loop.
            if (x == y)
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            if (x.AddressFamily != y.AddressFamily)
            {
                return x.AddressFamily.CompareTo(y.AddressFamily);
            }

            byte[] addr1 = x.GetAddressBytes();
            byte[] addr2 = y.GetAddressBytes();

            if (addr1.Length != addr2.Length)
            {
                return addr1.Length.CompareTo(addr2.Length);
            }

            int ret = 0;
            for (int i = 0; i < addr1.Length; i++)
            {
                ret = addr1[i].CompareTo(addr2[i]);
                if (ret != 0)
                {
                    break;
                }
            }

            return ret;
        }

        #endregion
    }
}
