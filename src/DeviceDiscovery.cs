using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Quabera
{
    /// <summary>
    /// Searches for readers; USB and Bluetooth depend on the operating system, serial ports and
    /// TCP/IP do not.
    /// </summary>
    internal abstract class DeviceDiscovery
    {
        /// <summary>
        /// The TCP/IP search sends its probe to the address in this environment variable, or to
        /// the broadcast address when it is unset.
        /// </summary>
        private const string ADDRESS_VARIABLE = "READER_DISCOVERY_ADDRESS";
        private const int PORT = 2101;

        /// <summary>
        /// Gives the Linux search on Unix, else the Windows one.
        /// </summary>
        public static DeviceDiscovery Get()
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                return new DeviceDiscoveryLinux();
            return new DeviceDiscoveryWindows();
        }

        /// <summary>
        /// Searches every connection type whose bit is set in type.
        /// </summary>
        /// <param name="type">The connection types to search.</param>
        /// <param name="timeout">The time to wait for TCP/IP replies in milliseconds.</param>
        /// <returns>The devices found.</returns>
        public Device[] Search(ConnectionType type, int timeout)
        {
            List<Device> devices = new List<Device>();
            if (type.HasFlag(ConnectionType.Serial))
                devices.AddRange(SearchSerial());
            if (type.HasFlag(ConnectionType.Usb))
                devices.AddRange(SearchUsb());
            if (type.HasFlag(ConnectionType.TcpIp))
                devices.AddRange(SearchTcpIp(timeout));
            if ((type & (ConnectionType.Bluetooth | ConnectionType.BluetoothIn | ConnectionType.BluetoothDefaultIn)) != 0)
                devices.AddRange(SearchBluetooth(type));
            return devices.ToArray();
        }

        /// <summary>
        /// Searches for readers connected via USB.
        /// </summary>
        protected abstract List<Device> SearchUsb();

        /// <summary>
        /// Searches for Bluetooth devices of the Bluetooth types set in type.
        /// </summary>
        protected abstract List<Device> SearchBluetooth(ConnectionType type);

        private static List<Device> SearchSerial()
        {
            List<Device> devices = new List<Device>();
            foreach (string name in SerialPort.GetPortNames())
                devices.Add(new Device() { Type = ConnectionType.Serial, Port = name, Name = name });
            return devices;
        }

        /// <summary>
        /// Sends the request frame of 1001 as one UDP datagram; every datagram that comes back
        /// within the timeout is one reader, its text the reader's name.
        /// </summary>
        private static List<Device> SearchTcpIp(int timeout)
        {
            List<Device> devices = new List<Device>();
            string address = Environment.GetEnvironmentVariable(ADDRESS_VARIABLE);
            IPAddress target = address == null ? IPAddress.Broadcast : IPAddress.Parse(address);
            string request = "\x02" + "1001" + "\x03";
            byte[] probe = Encoding.ASCII.GetBytes(request + Reader.Checksum(request));

            using (UdpClient client = new UdpClient())
            {
                client.EnableBroadcast = true;
                client.Send(probe, probe.Length, new IPEndPoint(target, PORT));
                DateTime end = DateTime.Now.AddMilliseconds(timeout);
                while (DateTime.Now < end)
                {
                    client.Client.ReceiveTimeout = Math.Max(1, (int)(end - DateTime.Now).TotalMilliseconds);
                    IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                    try
                    {
                        byte[] reply = client.Receive(ref sender);
                        devices.Add(new Device() { Type = ConnectionType.TcpIp, Address = sender.Address, Name = Encoding.ASCII.GetString(reply) });
                    }
                    catch (SocketException)
                    {
                        break;
                    }
                }
            }
            return devices;
        }
    }
}
