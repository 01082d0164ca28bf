using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Eldenia.Bugle.Agent.Network
{
    public class IPNetworkAddress
    {
	    #region Ctors

        public IPNetworkAddress(IPAddress address, IPAddress mask)
        {
            Address = address;
            Mask = mask;
        }
                
	    #endregion

	    #region Properties

		public IPAddress Address { get; private set; }

		public IPAddress Broadcast
		{
			get
			{
                if (ReferenceEquals(Mask, IPAddress.Broadcast))
                {
                    return Address;
                }

				byte[] network = Network.GetAddressBytes();
				byte[] mask = Mask.GetAddressBytes();

				for (int i = 0; i < mask.Length; i++)
				{
					network[i] |= (byte)(mask[i] ^ 0xff);
				}

				return new IPAddress(network);
			}
		}

		public IPAddress Mask { get; private set; }

		public IPAddress MaxAddress
		{
			get
			{
                if (ReferenceEquals(Mask, IPAddress.Broadcast))
                {
                    return Address;
                }

                if ((Mask.AddressFamily == AddressFamily.InterNetwork) &&
                    (Mask.GetAddressBytes().Last() == 254))
                {
                    return Broadcast;
                }

				byte[] address = Broadcast.GetAddressBytes();
				
				address[address.Length - 1] -= 1;
				return new IPAddress(address);
			}
		}

		public IPAddress MinAddress
		{
			get
			{
                if (ReferenceEquals(Mask, IPAddress.Broadcast))
                {
                    return Address;
                }

                if ((Mask.AddressFamily == AddressFamily.InterNetwork) &&
                    (Mask.GetAddressBytes().Last() == 254))
                {
                    return Network;
                }

				byte[] address = Network.GetAddressBytes();
				
				address[address.Length - 1] += 1;
				return new IPAddress(address);
			}
		}

		public IPAddress Network
		{
			get
			{
                if (ReferenceEquals(Mask, IPAddress.Broadcast))
                {
                    return Address;
                }

                byte[] address = Address.GetAddressBytes();
				byte[] mask = Mask.GetAddressBytes();

				for (int i = 0; i < address.Length; i++)
				{
					address[i] &= mask[i];
				}

				return new IPAddress(address);
			}
		}
   
        #endregion

        #region Methods

        public static IPNetworkAddress Parse(string ipString)
        {
	        const char CharSeparator = '/';
            const string StarAddress = "*";
        	
	        string[] parts = ipString.Split(CharSeparator);

            IPAddress address;
            IPAddress mask;
        	
            if ((parts.Length == 1) && parts[0].Contains(StarAddress))
            {
                // Star Address

                List<byte> maskBytes = new List<byte>();
                List<byte> addressBytes = new List<byte>();

                foreach (string section in ipString.Split('.'))
                {
                    if (section == "*")
                    {
                        maskBytes.Add(0x00);
                        addressBytes.Add(0x00);
                    }
                    else
                    {
                        maskBytes.Add(0xff);
                        addressBytes.Add(byte.Parse(section));
                    }
                }

                address = new IPAddress(addressBytes.ToArray());
                mask = new IPAddress(maskBytes.ToArray());
            }
            else
            {
                // CIDR Address
                if (parts.Length > 2)
                {
                    throw new ArgumentException("ipString");
                }

                address = IPAddress.Parse(parts[0]);

                if (parts.Length == 1)
                {
                    if ((address.AddressFamily == AddressFamily.InterNetwork) ||
                        (address.AddressFamily == AddressFamily.InterNetworkV6))
                    {
                        mask = IPAddress.Broadcast;
                    }
                    else
                    {
                        throw new ArgumentException("ipString");
                    }
                }
                else
                {
                    int maskLength = 0;

                    if (int.TryParse(parts[1], out maskLength))
                    {
                        int ipBytesLength = address.GetAddressBytes().Length;

                        if (maskLength > (ipBytesLength * 8))
                        {
                            throw new ArgumentException("ipString");
                        }

                        List<byte> maskBytes = new List<byte>();

                        for (int i = maskLength / 8; i > 0; i--)
                        {
                            maskBytes.Add(0xff);
                        }

                        if ((maskLength % 8) > 0)
                        {
                            byte octet = (byte)(0xff << (8 - (maskLength % 8)));
                            maskBytes.Add(octet);
                        }

                        for (int i = (int)Math.Ceiling(maskLength / 8d); i < ipBytesLength; i++)
                        {
                            maskBytes.Add(0x00);
                        }

                        mask = new IPAddress(maskBytes.ToArray());
                    }
                    else
                    {
                        mask = IPAddress.Parse(parts[1]);
                    }
                }
            }

            return new IPNetworkAddress(address, mask);
        }

		public bool IsSameNetwork(IPAddress ipAddress)
		{
			IPNetworkAddress netaddr = new IPNetworkAddress(ipAddress, this.Mask);
			return this.Network.Equals(netaddr.Network);
		}

        public IPAddressRange ToAddressRange()
        {
            return new IPAddressRange(MinAddress, MaxAddress);
        }

	    #endregion
    }
}
