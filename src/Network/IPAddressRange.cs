using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Eldenia.Bugle.Agent.Network
{
    public sealed class IPAddressRange : IEnumerable<IPAddress>, IEnumerator<IPAddress>
    {
        #region Fields 

        private IPAddress current;

        #endregion

        #region Ctors
        
        public IPAddressRange(IPAddress min, IPAddress max)
        {
            if (min.AddressFamily != max.AddressFamily)
            {
                throw new ArgumentException("'min' and 'max' must be of the same address family");
            }

            if (IPAddressComparer.Instance.Compare(min, max) > 0)
            {
                throw new ArgumentException("'min' must be lesser or equal to 'max'");
            }

            this.MinAddress = min;
            this.MaxAddress = max;
        }

        #endregion

        #region Properties

        public IPAddress Current
        {
            get { return current; }
        }

        object System.Collections.IEnumerator.Current
        {
            get { return current; }
        }

        public IPAddress MaxAddress { get; private set; }

        public IPAddress MinAddress { get; private set; }

        #endregion

        #region Methods

        public static IPAddressRange Parse(string range)
        {
            if (range.Contains("-"))
            {
                string[] items = range.Split('-');
                if (items.Length != 2)
                {
                    throw new ArgumentException("range");
                }

                IPAddress min = IPAddress.Parse(items[0]);
                IPAddress max = IPAddress.Parse(items[1]);

                if (IPAddressComparer.Instance.Compare(min, max) > 0)
                {
                    throw new ArgumentException("range");
                }

                return new IPAddressRange(min, max);
            }
            else
            {
                IPNetworkAddress netaddr = IPNetworkAddress.Parse(range);
                return new IPAddressRange(netaddr.MinAddress, netaddr.MaxAddress);
            }
        }

        #region IEnumerable<IPAddress> Members

        public void Dispose()
        {
            current = null;
        }

        public IEnumerator<IPAddress> GetEnumerator()
        {
            return this;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this;
        }

        #endregion

        public bool IsIn(IPAddress address)
        {
            if (address.AddressFamily != MinAddress.AddressFamily)
            {
                return false;
            }

            return
                IPAddressComparer.Instance.Compare(MinAddress, address) <= 0 &&
                IPAddressComparer.Instance.Compare(MaxAddress, address) >= 0;
        }

        #region IEnumerator Members

        public bool MoveNext()
        {
            if (current == null)
            {
                current = MinAddress;
            }
            else
            {
                current = current.Increment();
            }

            return IPAddressComparer.Instance.Compare(current, MaxAddress) <= 0;
        }

        public void Reset()
        {
            current = null;
        }

        #endregion


        #endregion
    }
}
