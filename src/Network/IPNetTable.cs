using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Eldenia.Bugle.Agent.Network
{
    /// <summary>
    /// Reads the IPv4 to physical address mapping of this machine.
    /// </summary>
    public static class IPNetTable
    {
        private const int ErrorInsufficientBuffer = 122;
        private const int ErrorNoData = 232;

        /// <summary>
        /// Returns the rows of the ARP table.
        /// </summary>
        public static IEnumerable<IPNetEntry> GetArpEntries()
        {
            int size = 0;
            int result = NativeMethods.GetIpNetTable(IntPtr.Zero, ref size, true);

            if (result == ErrorNoData)
            {
                return new IPNetEntry[0];
            }

            if (result != ErrorInsufficientBuffer)
            {
                throw new Win32Exception(result);
            }

            IntPtr buffer = Marshal.AllocHGlobal(size);

            try
            {
                result = NativeMethods.GetIpNetTable(buffer, ref size, true);

                if (result != 0)
                {
                    throw new Win32Exception(result);
                }

                int count = Marshal.ReadInt32(buffer);
                int rowSize = Marshal.SizeOf(typeof(NativeMethods.MibIpNetRow));
                var entries = new List<IPNetEntry>(count);

                for (int i = 0; i < count; i++)
                {
                    var row = (NativeMethods.MibIpNetRow)Marshal.PtrToStructure(buffer + sizeof(int) + i * rowSize, typeof(NativeMethods.MibIpNetRow));

                    entries.Add(new IPNetEntry
                    {
                        Address = new IPAddress(BitConverter.GetBytes(row.Addr)),
                        Mac = new PhysicalAddress(row.PhysAddr.Take(row.PhysAddrLen).ToArray()),
                        Type = (IPNetEntryType)row.Type
                    });
                }

                return entries;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Returns this machine's own IPv4 addresses with the physical address of their interface.
        /// </summary>
        public static IEnumerable<IPNetEntry> GetLocalEntries()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(i => i.GetIPProperties().UnicastAddresses
                    .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                    .Select(a => new IPNetEntry { Address = a.Address, Mac = i.GetPhysicalAddress(), Type = IPNetEntryType.Static }))
                .ToList();
        }

        private static class NativeMethods
        {
            [StructLayout(LayoutKind.Sequential)]
            public struct MibIpNetRow
            {
                public int Index;
                public int PhysAddrLen;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
                public byte[] PhysAddr;
                public int Addr;
                public int Type;
            }

            [DllImport("iphlpapi.dll", ExactSpelling = true)]
            public static extern int GetIpNetTable(IntPtr pIpNetTable, ref int pdwSize, bool bOrder);
        }
    }
}
