/*
 * Wraps a SerialPort as a Connection. The constructor closes and configures the port at 9600 baud
 * with no parity, one stop bit, DTR on, no handshake, a 16 KiB read buffer and a 5 s read timeout.
 * CanNegotiate is true and MaxBaudRate reports 115200, so the rate can later be raised through
 * BaudRate. Open and Flush both drop unread input. Reads and writes go straight to SerialPort, so
 * its timeout exceptions reach callers unchanged.
 */
using System;
using System.IO.Ports;

namespace Quabera
{
    class SerialConnection : Connection
    {
        SerialPort _port;
        int[] _availableBaudRates = { 115200 };
        int _maxbaud;

        internal SerialConnection(string portname) : this(new SerialPort(portname)) {}

        internal SerialConnection(SerialPort port)
        {
            _port = port;

            _maxbaud = 115200;

            // The port is closed first because SerialPort rejects a ReadBufferSize change while
            // open, which would break on a port passed in already open.
            _port.Close();
            _port.ReadBufferSize = 16 * 1024;
            _port.DtrEnable = true;
            _port.Handshake = Handshake.None;
            _port.BaudRate = 9600;
            _port.Parity = Parity.None;
            _port.StopBits = StopBits.One;
            _port.ReadTimeout = 5000;
            // Latin-1 keeps each byte 0–255 as one char, which matches the TCP connection.
            _port.Encoding = System.Text.Encoding.Latin1;
        }

        public override bool IsOpen
        {
            get { return _port.IsOpen; } 
        }

        public override bool CanNegotiate
        {
            get { return true; }
        }

        public override int ReadTimeout
        {
            get { return _port.ReadTimeout; }
            set { _port.ReadTimeout = value; }
        }

        public override int WriteTimeout
        {
            get { return _port.WriteTimeout; }
            set { _port.WriteTimeout = value; }
        }

        public override void Open()
        {
            _port.Open();
            // Drops bytes received before this call, so the first reply read is not mixed with
            // stale data.
            _port.DiscardInBuffer();
        }

        public override void Close()
        {
            _port.Close();
        }

        public override void Flush()
        {
            // Here flushing means discarding received input, not pushing out pending output.
            _port.DiscardInBuffer();
        }

        public override void Write(string src)
        {
            _port.Write(src);
        }

        public override void Write(byte[] src)
        {
            _port.Write(src, 0, src.Length);
        }


        /// <summary>
        /// Returns the text before the stop string and consumes the stop string. It throws
        /// TimeoutException once ReadTimeout passes.
        /// </summary>
        public override string ReadTo(string stop)
        {
            //handy little windows-isn
            return _port.ReadTo(stop);
        }

        /// <summary>
        /// SerialPort.ReadChar returns an int, and the cast gives one char per byte under the
        /// Latin-1 encoding.
        /// </summary>
        public override char ReadChar()
        {
            //handy little windows-isn
            return (char)_port.ReadChar();
        }



        public override string ReadExisting()
        {
            //handy little windows-isn
            return _port.ReadExisting();
        }

        public override string Target
        {
            get { return _port.PortName; }
        }

        public override int BaudRate
        {
            get { return _port.BaudRate; }
            set { _port.BaudRate = value; }
        }

        public override int MaxBaudRate
        {
            get { return _maxbaud; }
        }

        public override ConnectionType Type
        {
            get { return ConnectionType.Serial; }
        }
    }
}
