/*
 * Connection to a reader over TCP at the given host on port 2101. The timeouts are kept in fields
 * and applied to the stream at Open, and again whenever they change while a stream exists. All
 * reads go byte by byte through ReadChar, which turns I/O errors into TimeoutException. Baud rate
 * is not supported, and CanNegotiate is false.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.IO;

namespace Quabera
{
    class TcpConnection : Connection
    {
        TcpClient _client;
        NetworkStream _stream;
        string _name;
        const UInt16 _port = 2101;
        int _readtimeout;
        int _writetimeout;

        /// <summary>
        /// Does not connect; Open does, using the default timeouts of 5 s for reads and 1 s for
        /// writes.
        /// </summary>
        internal TcpConnection(string hostname)
        {
            _client = new TcpClient();
            _name = hostname;
            _readtimeout = 5000;
            _writetimeout = 1000;
        }

        internal TcpConnection(IPAddress address) : this(address.ToString()) {}

        public override bool IsOpen
        {
            get { return _client.Connected; }
        }

        public override bool CanNegotiate
        {
            get { return false; }
        }

        public override int ReadTimeout
        {
            get { return _readtimeout; }
            set
            { 
                // The value is kept even before Open, which applies it to the new stream.
                _readtimeout = value;
                if (_stream != null)
                    _stream.ReadTimeout = _readtimeout;
            }
        }

        public override int WriteTimeout
        {
            get { return _writetimeout; }
            set {
                _writetimeout = value;
                if (_stream != null)
                    _stream.WriteTimeout = _writetimeout;
            }
        }

        public override void Open()
        {
            // A new client is created on each Open, since a closed TcpClient cannot connect again;
            // the one it replaces is released.
            _client.Dispose();
            _client = new TcpClient();
            _client.Connect(_name, _port);
            _stream = _client.GetStream();
            // The receive buffer is enlarged after connecting.
            _client.ReceiveBufferSize = 100000;
            _stream.WriteTimeout = _writetimeout;
            _stream.ReadTimeout = _readtimeout;
        }

        public override void Close()
        {
            _stream.Close();
            _client.Close();
        }

        public override void Flush()
        {
            // Received bytes stay in the stream, since NetworkStream.Flush neither reads nor drops
            // them.
            _stream.Flush();
        }

        public override void Write(string src)
        {
            // Latin-1 maps each char 0–255 to one byte, so the bytes sent match the chars of the
            // command.
            byte[] data = Encoding.Latin1.GetBytes(src);
            _stream.Write(data, 0, data.Length);
        }

        public override void Write(byte[] src)
        {
            _stream.Write(src, 0, src.Length);
        }

        /// <summary>
        /// Only the first character of stop is used. Characters are read until it arrives, e.g.
        /// "abc" followed by the stop character returns "abc".
        /// </summary>
        public override string ReadTo(string stop)
        {
            char result;
            string sresult = "";
            do
            {
                result = ReadChar();
                sresult += result.ToString();
            } while(result != stop[0]);

            // Removes the stop character, which was appended last.
            return sresult.Substring(0, sresult.Length - 1);
        }

        public override char ReadChar()
        {
            try
            {
                // ReadByte returns -1 at end of stream, when the reader has closed the connection.
                int _byte = _stream.ReadByte();
                if (_byte < 0)
                    throw new InvalidOperationException("The reader closed the connection.");
                return (char)_byte;
            }
            catch (IOException)
            {
                // NetworkStream reports a read timeout as IOException, so every such failure
                // reaches callers as TimeoutException, as on the serial port.
                throw new TimeoutException();
            }
        }

        /// <summary>
        /// Does not block. It reads once, up to 2048 bytes, only if data is already waiting, and
        /// otherwise returns an empty string.
        /// </summary>
        public override string ReadExisting()
        {
            string result = "";
            Int32 readbytes=0;
            if (_stream.CanRead)           
            {
                byte[] readBuffer = new byte[2048];
                if(_stream.DataAvailable)
                    readbytes=_stream.Read(readBuffer, 0, readBuffer.Length);
                // Decodes as ASCII, so bytes above 0x7F become '?'.
                result = Encoding.ASCII.GetString(readBuffer, 0, readbytes);
            }
            return result;
        }

        public override string Target
        {
            get { return _name; }
        }

        public override int BaudRate
        {
            // A TCP link has no baud rate, so both accessors throw NotSupportedException.
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override int MaxBaudRate
        {
            get { throw new NotSupportedException(); }
        }

        public override ConnectionType Type
        {
            get { return ConnectionType.TcpIp; }
        }
    }
}
