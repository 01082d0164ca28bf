using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace Eldenia.Bugle.Agent.Network
{
    /// <summary>
    /// Traces the route to a host in the background: echo requests with a growing TTL,
    /// hop by hop, until the host answers or the maximum number of hops is reached.
    /// </summary>
    public class TraceRoute
    {
        private readonly int maxHops;
        private readonly int queries;
        private readonly int timeout;
        private static readonly ushort Identifier = (ushort)Process.GetCurrentProcess().Id;
        private volatile bool aborted;

        public TraceRoute(int maxHops, int queries, TimeSpan timeout)
        {
            this.maxHops = maxHops;
            this.queries = queries;
            this.timeout = (int)timeout.TotalMilliseconds;
        }

        public event EventHandler<TraceRouteProgressEventArgs> Progress;

        public event EventHandler<TraceRouteCompletedEventArgs> Completed;

        public void SendAsync(IPAddress address)
        {
            // Echo requests on a raw socket, so that a router's Time Exceeded is read as well; made
            // here, so that the caller gets the error where this machine does not allow it.
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Raw, ProtocolType.Icmp);

            aborted = false;
            new Thread(() => Trace(socket, address)) { IsBackground = true, Name = "Trace Route" }.Start();
        }

        public void Abort()
        {
            aborted = true;
        }

        private void Trace(Socket socket, IPAddress address)
        {
            bool reached = false;
            ushort sequence = 0;

            using (socket)
            {
                socket.Bind(new IPEndPoint(IPAddress.Any, 0));

                for (int hop = 1; hop <= maxHops && !reached && !aborted; hop++)
                {
                    var replies = new List<TraceRouteReply>();

                    socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.IpTimeToLive, hop);

                    for (int query = 1; query <= queries && !aborted; query++)
                    {
                        TraceRouteReply reply;

                        try
                        {
                            reply = Probe(socket, address, ++sequence);
                        }
                        catch (SocketException)
                        {
                            // The echo request could not be sent (no route, say): the trace ends with this hop.
                            reply = new TraceRouteReply(null, IPStatus.Unknown, 0);
                        }

                        replies.Add(reply);
                        reached |= reply.Status == IPStatus.Success || reply.Status == IPStatus.Unknown;

                        Progress?.Invoke(this, new TraceRouteProgressEventArgs(hop, replies, query == queries));
                    }
                }
            }

            Completed?.Invoke(this, new TraceRouteCompletedEventArgs(aborted));
        }

        private TraceRouteReply Probe(Socket socket, IPAddress address, ushort sequence)
        {
            var request = new byte[8 + 32];
            request[0] = 8; // echo request
            WriteUInt16(request, 4, Identifier);
            WriteUInt16(request, 6, sequence);
            WriteUInt16(request, 2, Checksum(request));

            var buffer = new byte[1024];
            var stopwatch = Stopwatch.StartNew();

            socket.SendTo(request, new IPEndPoint(address, 0));

            while (socket.Poll((int)Math.Max(0, timeout - stopwatch.ElapsedMilliseconds) * 1000, SelectMode.SelectRead))
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int length = socket.ReceiveFrom(buffer, ref from);
                int icmp = (buffer[0] & 0x0f) * 4;
                int type = buffer[icmp];

                // An echo reply holds the identifier itself; an error quotes the request it answers.
                int echo = type == 0 ? icmp : icmp + 8 + (buffer[icmp + 8] & 0x0f) * 4;

                if (length < echo + 8 || buffer[echo] != (type == 0 ? 0 : 8)
                    || ReadUInt16(buffer, echo + 4) != Identifier || ReadUInt16(buffer, echo + 6) != sequence)
                {
                    continue;
                }

                IPStatus status;

                switch (type)
                {
                    case 0:
                        status = IPStatus.Success;
                        break;
                    case 11:
                        status = IPStatus.TtlExpired;
                        break;
                    case 3:
                        status = ToUnreachableStatus(buffer[icmp + 1]);
                        break;
                    default:
                        continue;
                }

                return new TraceRouteReply(((IPEndPoint)from).Address, status, stopwatch.ElapsedMilliseconds);
            }

            return new TraceRouteReply(null, IPStatus.TimedOut, stopwatch.ElapsedMilliseconds);
        }

        private static IPStatus ToUnreachableStatus(byte code)
        {
            switch (code)
            {
                case 0:
                    return IPStatus.DestinationNetworkUnreachable;
                case 2:
                    return IPStatus.DestinationProtocolUnreachable;
                case 3:
                    return IPStatus.DestinationPortUnreachable;
                case 4:
                    return IPStatus.PacketTooBig;
                default:
                    return IPStatus.DestinationHostUnreachable;
            }
        }

        private static ushort Checksum(byte[] data)
        {
            int sum = 0;

            for (int i = 0; i < data.Length; i += 2)
            {
                sum += ReadUInt16(data, i);
            }

            sum = (sum >> 16) + (sum & 0xffff);
            sum += sum >> 16;

            return (ushort)~sum;
        }

        private static ushort ReadUInt16(byte[] buffer, int offset)
        {
            return (ushort)((buffer[offset] << 8) | buffer[offset + 1]);
        }

        private static void WriteUInt16(byte[] buffer, int offset, ushort value)
        {
            buffer[offset] = (byte)(value >> 8);
            buffer[offset + 1] = (byte)value;
        }
    }

    public class TraceRouteReply
    {
        public TraceRouteReply(IPAddress address, IPStatus status, long roundtripTime)
        {
            Address = address;
            Status = status;
            RoundtripTime = roundtripTime;
        }

        public IPAddress Address { get; private set; }

        public IPStatus Status { get; private set; }

        public long RoundtripTime { get; private set; }
    }

    public class TraceRouteProgressEventArgs : EventArgs
    {
        public TraceRouteProgressEventArgs(int currentHop, IList<TraceRouteReply> replies, bool isHopCompleted)
        {
            CurrentHop = currentHop;
            Replies = replies;
            IsHopCompleted = isHopCompleted;
        }

        public int CurrentHop { get; private set; }

        public IList<TraceRouteReply> Replies { get; private set; }

        public bool IsHopCompleted { get; private set; }
    }

    public class TraceRouteCompletedEventArgs : EventArgs
    {
        public TraceRouteCompletedEventArgs(bool cancelled)
        {
            Cancelled = cancelled;
        }

        public bool Cancelled { get; private set; }
    }
}
