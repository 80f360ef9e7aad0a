using System.Net;
using System.Net.NetworkInformation;

namespace Quabera
{
    /// <summary>
    /// Represents a reader found by a device search, or the one a Reader is connected to.
    /// </summary>
    public class Device
    {
        /// <summary>
        /// Gets or sets the name of the device.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the port name of a serial, USB or Bluetooth device.
        /// </summary>
        public string Port { get; set; }
        /// <summary>
        /// Gets or sets the type of connection.
        /// </summary>
        public ConnectionType Type { get; set; }
        /// <summary>
        /// Gets or sets the IP address of a TCP/IP device.
        /// </summary>
        public IPAddress Address { get; set; }
        /// <summary>
        /// Gets or sets the MAC address of a Bluetooth device.
        /// </summary>
        public PhysicalAddress Mac { get; set; }
        /// <summary>
        /// Gets or sets the type of reader.
        /// </summary>
        public ReaderType ReaderType { get; set; }
        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        public SerialNumber SerialNumber { get; set; }
        /// <summary>
        /// Gets the target a Reader connects to: the address for TCP/IP, else the port.
        /// </summary>
        public string Target
        {
            get { return Type == ConnectionType.TcpIp ? Address.ToString() : Port; }
        }
    }
}
