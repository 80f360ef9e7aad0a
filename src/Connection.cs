using System;
using System.IO;
using System.IO.Ports;
using System.Net;

namespace Quabera
{
    /// <summary>
    /// The transport a Reader talks through: a serial port, a TCP/IP link or the simulator.
    /// </summary>
    internal abstract class Connection
    {
        /// <summary>
        /// Gets a value indicating whether the connection is open.
        /// </summary>
        public abstract bool IsOpen { get; }
        /// <summary>
        /// Gets a value indicating whether the baud rate can be negotiated.
        /// </summary>
        public abstract bool CanNegotiate { get; }
        /// <summary>
        /// Gets or sets the read timeout in milliseconds.
        /// </summary>
        public abstract int ReadTimeout { get; set; }
        /// <summary>
        /// Gets or sets the write timeout in milliseconds.
        /// </summary>
        public abstract int WriteTimeout { get; set; }
        /// <summary>
        /// Opens the connection.
        /// </summary>
        public abstract void Open();
        /// <summary>
        /// Closes the connection.
        /// </summary>
        public abstract void Close();
        /// <summary>
        /// Discards what is waiting to be read.
        /// </summary>
        public abstract void Flush();
        /// <summary>
        /// Sends a string.
        /// </summary>
        public abstract void Write(string src);
        /// <summary>
        /// Sends raw bytes.
        /// </summary>
        public abstract void Write(byte[] src);
        /// <summary>
        /// Reads up to the stop string, which is read but not returned.
        /// </summary>
        public abstract string ReadTo(string stop);
        /// <summary>
        /// Reads a single character.
        /// </summary>
        public abstract char ReadChar();
        /// <summary>
        /// Reads what is available.
        /// </summary>
        public abstract string ReadExisting();
        /// <summary>
        /// Gets the port name, address or path.
        /// </summary>
        public abstract string Target { get; }
        /// <summary>
        /// Gets or sets the baud rate.
        /// </summary>
        public abstract int BaudRate { get; set; }
        /// <summary>
        /// Gets the highest baud rate of the connection.
        /// </summary>
        public abstract int MaxBaudRate { get; }
        /// <summary>
        /// Gets the type of the connection.
        /// </summary>
        public abstract ConnectionType Type { get; }

        /// <summary>
        /// An IP address gives a TCP/IP connection, a serial port name or a path under /dev/ a
        /// serial one, an existing file the simulator; anything else gives null.
        /// </summary>
        public static Connection Create(string dst)
        {
            IPAddress _address;
            if (IPAddress.TryParse(dst, out _address))
                return new TcpConnection(dst);
            if (Array.IndexOf(SerialPort.GetPortNames(), dst) >= 0 || dst.StartsWith("/dev/"))
                return new SerialConnection(dst);
            if (File.Exists(dst))
                return new SimulatorConnection(dst);
            return null;
        }

        /// <summary>
        /// Creates a TCP/IP connection to the address.
        /// </summary>
        public static Connection Create(IPAddress address)
        {
            return new TcpConnection(address);
        }

        /// <summary>
        /// Creates a serial connection on the port.
        /// </summary>
        public static Connection Create(SerialPort port)
        {
            return new SerialConnection(port);
        }
    }
}
