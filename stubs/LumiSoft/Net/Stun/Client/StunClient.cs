/*
 * Stand-in for the LumiSoft STUN client (outside code, not served by the registries): only what
 * the agent calls. Query detects the NAT type by classic STUN (RFC 3489): binding requests with
 * and without CHANGE-REQUEST over the given socket, reading MAPPED-ADDRESS and CHANGED-ADDRESS.
 */
namespace LumiSoft.Net.Stun.Client
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;

    using LumiSoft.Net.Stun.Message;

    public static class StunClient
    {
        private const int MappedAddress = 0x0001;
        private const int ChangeRequest = 0x0003;
        private const int ChangedAddress = 0x0005;
        private const int ChangeIP = 0x04;
        private const int ChangePort = 0x02;
        private static readonly int[] Waits = { 100, 200, 400, 800, 1600 };

        public static StunResult Query(IPAddress host, int port, Socket socket)
        {
            var server = new IPEndPoint(host, port);

            // Test I: a plain binding request.
            Response test1 = Send(socket, server, 0);

            if (test1 == null)
            {
                return new StunResult(StunNetType.UdpBlocked, null);
            }

            // Test II: the answer is to come from the other address and port.
            Response test2 = Send(socket, server, ChangeIP | ChangePort);

            if (IsLocal(test1.Mapped, socket))
            {
                return new StunResult(test2 != null ? StunNetType.OpenInternet : StunNetType.SymmetricUdpFirewall, test1.Mapped);
            }

            if (test2 != null)
            {
                return new StunResult(StunNetType.FullCone, test1.Mapped);
            }

            // Test I again, to the other address: another mapping means a symmetric NAT.
            Response test1Changed = Send(socket, test1.Changed, 0);

            if (test1Changed == null)
            {
                throw new Exception("The STUN server did not answer from its changed address.");
            }

            if (!test1Changed.Mapped.Equals(test1.Mapped))
            {
                return new StunResult(StunNetType.Symmetric, test1.Mapped);
            }

            // Test III: the answer is to come from the other port only.
            Response test3 = Send(socket, test1.Changed, ChangePort);

            return new StunResult(test3 != null ? StunNetType.RestrictedCone : StunNetType.PortRestrictedCone, test1.Mapped);
        }

        private static bool IsLocal(IPEndPoint mapped, Socket socket)
        {
            if (mapped.Port != ((IPEndPoint)socket.LocalEndPoint).Port)
            {
                return false;
            }

            // An address can be bound to only where it belongs to this machine.
            using (var probe = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                try
                {
                    probe.Bind(new IPEndPoint(mapped.Address, 0));
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }

        private static Response Send(Socket socket, IPEndPoint server, int changeFlags)
        {
            byte[] id = Guid.NewGuid().ToByteArray();
            byte[] request = new byte[changeFlags == 0 ? 20 : 28];

            WriteUInt16(request, 0, (int)StunMessageType.BindingRequest);
            WriteUInt16(request, 2, request.Length - 20);
            Array.Copy(id, 0, request, 4, 16);

            if (changeFlags != 0)
            {
                WriteUInt16(request, 20, ChangeRequest);
                WriteUInt16(request, 22, 4);
                request[27] = (byte)changeFlags;
            }

            var buffer = new byte[2048];

            foreach (int wait in Waits)
            {
                socket.SendTo(request, server);

                var deadline = DateTime.UtcNow.AddMilliseconds(wait);

                while (DateTime.UtcNow < deadline)
                {
                    if (!socket.Poll((int)(deadline - DateTime.UtcNow).TotalMilliseconds * 1000, SelectMode.SelectRead))
                    {
                        break;
                    }

                    EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    int length;

                    try
                    {
                        length = socket.ReceiveFrom(buffer, ref from);
                    }
                    catch (SocketException)
                    {
                        continue;
                    }

                    Response response = Parse(buffer, length, id);

                    if (response != null)
                    {
                        return response;
                    }
                }
            }

            return null;
        }

        private static Response Parse(byte[] buffer, int length, byte[] id)
        {
            if (length < 20
                || ReadUInt16(buffer, 0) != (int)StunMessageType.BindingResponse
                || !buffer.Skip(4).Take(16).SequenceEqual(id))
            {
                return null;
            }

            var response = new Response();
            int end = Math.Min(length, 20 + ReadUInt16(buffer, 2));

            for (int offset = 20; offset + 4 <= end;)
            {
                int type = ReadUInt16(buffer, offset);
                int size = ReadUInt16(buffer, offset + 2);

                if (type == MappedAddress)
                {
                    response.Mapped = ReadAddress(buffer, offset + 4);
                }
                else if (type == ChangedAddress)
                {
                    response.Changed = ReadAddress(buffer, offset + 4);
                }

                offset += 4 + size;
            }

            return response.Mapped != null ? response : null;
        }

        private static IPEndPoint ReadAddress(byte[] buffer, int offset)
        {
            // 0, family, port, IPv4 address
            byte[] address = new byte[4];
            Array.Copy(buffer, offset + 4, address, 0, 4);
            return new IPEndPoint(new IPAddress(address), ReadUInt16(buffer, offset + 2));
        }

        private static int ReadUInt16(byte[] buffer, int offset)
        {
            return (buffer[offset] << 8) | buffer[offset + 1];
        }

        private static void WriteUInt16(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 8);
            buffer[offset + 1] = (byte)value;
        }

        private class Response
        {
            public IPEndPoint Mapped;

            public IPEndPoint Changed;
        }
    }
}
