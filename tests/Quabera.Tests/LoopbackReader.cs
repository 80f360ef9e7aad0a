using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Quabera.Tests
{
    /// <summary>
    /// Test stand-in for a reader on the network: answers STX/ETX frames on TCP 127.0.0.1:2101
    /// from its command table (unknown commands with error 03), and the TCP/IP device search
    /// probe on UDP 127.0.0.1:2101 with its device name.
    /// </summary>
    public class LoopbackReader : IDisposable
    {
        public readonly ConcurrentDictionary<string, string> Commands = new ConcurrentDictionary<string, string>();
        public readonly ConcurrentQueue<string> Received = new ConcurrentQueue<string>();
        public const string Name = "SIL1500-0056";
        /// <summary>
        /// The status character of the replies; ACK unless a test sets another.
        /// </summary>
        public volatile char Status;
        /// <summary>
        /// When set, the replies carry a checksum with its lowest bit flipped.
        /// </summary>
        public volatile bool BadChecksum;
        private TcpListener _listener = new TcpListener(IPAddress.Loopback, 2101);
        private UdpClient _udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 2101));
        private NetworkStream _last;

        public LoopbackReader()
        {
            Reset();
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
            new Thread(AnswerProbes) { IsBackground = true }.Start();
        }

        public void Reset()
        {
            Commands.Clear();
            Commands["1001"] = "1001SIL1500 V2.10";
            Commands["1002"] = "1002";
            Commands["1019"] = "101912340056";
            Commands["1000"] = "1000";
            Status = '\x06';
            BadChecksum = false;
        }

        public static char Checksum(string src)
        {
            char sum = '\0';
            foreach (char c in src)
                sum ^= c;
            return sum;
        }

        public static string Frame(string cmd)
        {
            string frame = "\x02" + cmd + "\x03";
            return frame + Checksum(frame);
        }

        /// <summary>
        /// Sends raw text to the reader that connected last.
        /// </summary>
        public void Send(string text)
        {
            Send(_last, text);
        }

        /// <summary>
        /// Closes the sending side of the last connection, as a reader does that hangs up.
        /// </summary>
        public void Hangup()
        {
            _last.Socket.Shutdown(SocketShutdown.Send);
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    _last = client.GetStream();
                    new Thread(Serve) { IsBackground = true }.Start(_last);
                }
            }
            catch (SocketException) { }
        }

        private void Serve(object state)
        {
            NetworkStream stream = (NetworkStream)state;
            string frame = "";
            int b;
            try
            {
                while ((b = stream.ReadByte()) >= 0)
                {
                    frame += (char)b;
                    if (frame[0] != '\x02')
                        frame = "";
                    else if (frame.Length > 3 && frame[frame.Length - 2] == '\x03')
                    {
                        string cmd = frame.Substring(1, frame.Length - 3);
                        frame = "";
                        Received.Enqueue(cmd);
                        string data;
                        string reply = Commands.TryGetValue(cmd, out data)
                            ? Status + "\x02" + data + "\x03"
                            : "\x16\x02" + cmd.Substring(0, 4) + "03\x03";
                        char sum = (char)(Checksum(reply) ^ (BadChecksum ? 1 : 0));
                        Send(stream, reply + sum);
                    }
                }
            }
            catch (IOException) { }
        }

        private static void Send(NetworkStream stream, string text)
        {
            byte[] data = Encoding.Latin1.GetBytes(text);
            stream.Write(data, 0, data.Length);
        }

        private void AnswerProbes()
        {
            try
            {
                while (true)
                {
                    IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                    byte[] probe = _udp.Receive(ref sender);
                    if (Encoding.Latin1.GetString(probe) == Frame("1001"))
                        _udp.Send(Encoding.ASCII.GetBytes(Name), sender);
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            _listener.Stop();
            _udp.Close();
        }
    }

    /// <summary>
    /// The tests that use port 2101 run one after another with one loopback reader.
    /// </summary>
    [CollectionDefinition("Port 2101")]
    public class Port2101 : ICollectionFixture<LoopbackReader> { }
}
