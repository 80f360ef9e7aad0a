using System;
using System.Net;
using System.Collections.Generic;

namespace Quabera
{
    public class NetworkInterfaceConfig
    {
        public bool IsDhcp = false;
        public IPAddress IpAddress;
        public IPAddress NetworkMask;
        public IPAddress DefaultGateway;
    }

    /// <summary>
    /// Provides commands to controll the reader.
    /// </summary>
    public class SystemControl
    {
        Reader _reader;

        internal SystemControl(Reader reader)
        {
            _reader = reader;
        }

        /// <summary>
        /// Makes a simple connection test.
        /// </summary>
        public void InterfaceTest()
        {
            _reader.StxEtxRequest("1002");
        }
        /// <summary>
        /// Sets the baudrate of the port.
        /// </summary>
        /// <param name="baudrate">The new baudrate.</param>
        public void SetBaudRate(int baudrate)
        {
            ushort _baud;
            switch (baudrate)
            {
                // 115200 and 230400 do not fit in sixteen bits, so they use reserved codes; other
                // rates are sent as their value.
                case 115200: _baud = 0xFFFF; break;
                case 230400: _baud = 0xFFFE; break;
                default:
                    if (baudrate <= 0xFFFF)
                        _baud = (ushort)(baudrate);
                    else
                        throw new NotSupportedException();
                    break;
            }
            _reader.StxEtxRequest("1003" + _baud.ToString("X4"));
        }
        /// <summary>
        /// Returns the tag types that are supported by the reader.
        /// </summary>
        /// <returns>The supported tag types by the reader.</returns>
        public TagType GetSupportedTagTypes()
        {
            string _resp = _reader.StxEtxRequest("100A").Substring(4);
            // Four hex digits give a 16-bit type mask; otherwise the second group is shifted into
            // the upper 16 bits.
            if (_resp.Length == 4)
                return (TagType)uint.Parse(_resp, System.Globalization.NumberStyles.HexNumber);
            else
                return (TagType)(uint.Parse(_resp.Substring(0, 4), System.Globalization.NumberStyles.HexNumber) + (uint.Parse(_resp.Substring(4, 4), System.Globalization.NumberStyles.HexNumber) << 16));
        }
        /// <summary>
        /// Returns all function numbers that are supported by the reader.
        /// </summary>
        /// <returns>An array of the supported function numbers.</returns>
        public ushort[] GetSupportedFunctionNumbers()
        {
            string _resp = _reader.StxEtxRequest("100E").Substring(4);
            List<ushort> _list = new List<ushort>();
            // The reply is a run of four-digit hex function numbers; a length not a multiple of
            // four makes Substring throw.
            while (_resp.Length > 0)
            {
                _list.Add(ushort.Parse(_resp.Substring(0, 4), System.Globalization.NumberStyles.HexNumber));
                _resp = _resp.Substring(4);
            }
            return _list.ToArray();
        }
        /// <summary>
        /// Checks if the function is supported by the device or not.
        /// </summary>
        /// <param name="fn">The Function Number.</param>
        /// <returns>Wather the function is supported ot not.</returns>
        public bool IsSupportedFunction(ushort fn)
        {
            // An answer longer than the echoed function number means the reader listed the
            // function.
            return (_reader.StxEtxRequest("100E" + fn.ToString("X4")).Length > 4);
        }
        /// <summary>
        /// Requests the value of a specific system setting from the reader.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The value.</returns>
        public ushort RequestSystemSetting(GlobalSetting key)
        {
            return ushort.Parse(_reader.StxEtxRequest("1010" + ((byte)key).ToString("X2")).Substring(4), System.Globalization.NumberStyles.HexNumber);
        }
        /// <summary>
        /// Edits the system setting of the specified key on the device.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void EditSystemSetting(byte key, ushort value)
        {
            _reader.StxEtxRequest("1011" + key.ToString("X2") + value.ToString("X4"));
        }
        /// <summary>
        /// Gets the serial number of the current device.
        /// </summary>
        /// <returns>The serial number.</returns>
        public SerialNumber ReadSerial()
        {
            return new SerialNumber(_reader.StxEtxRequest("1019").Substring(4));
        }
        /// <summary>
        /// Gets device information. 
        /// </summary>
        /// <returns>If this function is not supported by the reader it returns null. Oder it returns the device information.</returns>
        public DeviceInfo ReadDeviceInfo()
        {
            string _info;
            // Falls back to the older device info command when the reader rejects the extended
            // one.
            try { _info = _reader.StxEtxRequest("102D"); }
            catch (StxEtxException) { _info = _reader.StxEtxRequest("1001"); }

            // Responses of six characters or less carry no information and give null.
            if (_info.Length > 6) return new DeviceInfo(_info);
            else return null;
        }
        /// <summary>
        /// Gets the network interface configuration.
        /// </summary>
        /// <returns>The configuration, or null if the response has an unexpected length.</returns>
        public NetworkInterfaceConfig GetNetworkInterfaceConfiguration()
        {
            string response = _reader.StxEtxRequest("1037");
            // 30 characters: function number, one flags byte, then three 4-byte addresses as eight
            // hex digits each.
            if (response.Length == 30)
            {
                IPAddress[] _addresses = new IPAddress[3];
                byte _interface = byte.Parse(response.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);

                for (int i = 0; i < 3; i++)
                {
                    // Addresses begin after four function digits and two flag digits, 8 digits
                    // apiece: 6, 14 and 22.
                    int index = 6 + i * 8;
                    byte[] bytes = HexStringToBytes(response, index, 8);
                    _addresses[i] = new IPAddress(bytes);
                }

                return new NetworkInterfaceConfig
                {
                    IsDhcp = (_interface & 0x01) == 0x01,
                    IpAddress = _addresses[0],
                    NetworkMask = _addresses[1],
                    DefaultGateway = _addresses[2],
                };
            }
            return null;
        }
        /// <summary>
        /// Converts a hex string (case insensitive) to a byte array, starting at the given position and processing the given number of characters
        /// </summary>
        /// <param name="hexStr">The hex string.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="length">The length.</param>
        /// <returns>The converted bytes.</returns>
        /// <exception cref="System.ArgumentException">Thrown if the start index, the length or a digit is invalid.</exception>
        private static byte[] HexStringToBytes(string hexStr, int startIndex, int length)
        {
            // Only the start is checked; a length running past the end throws
            // IndexOutOfRangeException, not ArgumentException.
            if ((startIndex < 0) || (startIndex > hexStr.Length))
            {
                throw new ArgumentException("Invalid startIndex value");
            }
            if (length % 2 == 1)
            {
                throw new ArgumentException("Hex string cannot have an odd number of digits");
            }

            int numberOfBytes = length / 2;
            byte[] resultByteArray = new byte[numberOfBytes];

            for (int count = 0; count < numberOfBytes; count++)
            {
                int currentIndex = startIndex + (count * 2);
                resultByteArray[count] = (byte)((GetValueOfHexDigit(hexStr[currentIndex]) << 4) + GetValueOfHexDigit(hexStr[currentIndex + 1]));
            }

            return resultByteArray;
        }

        private static int GetValueOfHexDigit(char hexDigit)
        {
            if ((hexDigit >= '0') && (hexDigit <= '9'))
            {
                return (hexDigit - '0');
            }
            else if ((hexDigit >= 'A') && (hexDigit <= 'F'))
            {
                return ((hexDigit - 'A') + 10);
            }
            else if ((hexDigit >= 'a') && (hexDigit <= 'f'))
            {
                return ((hexDigit - 'a') + 10);
            } 
            else
            {
                throw new ArgumentException("Invalid hex digit '" + hexDigit + "'");
            }
        }

        /// <summary>
        /// Recovers the factory settings. Caution: Reader needs to be reconfigured afterwards.
        /// </summary>
        public void RecoverFactorySettings()
        {
            _reader.StxEtxRequest("E000");
        }

        /// <summary>
        /// Freezes the current settings. Caution: Reader needs to be reconfigured afterwards. Use wisely,..
        /// </summary>
        public void FreezeCurrentSettings()
        {
            _reader.StxEtxRequest("E002");
        }

        /// <summary>
        /// Resets the device connection. Use when the reader startup configuration has changed.
        /// </summary>
        /// <param name="timeToWaitBeforeDiscovery">Time to wait before rediscovery</param>
        /// <param name="maxRetryAttempts">Maximum amount of rediscovery retries</param>
        /// <param name="waitTimeBetweenAttempts">Time to wait between discovery attempts</param>
        public Device ResetAndRediscoverDevice(int timeToWaitBeforeDiscovery = 5000, int maxRetryAttempts = 10, int waitTimeBetweenAttempts = 1000)
        {
            // Characters 8 to 11 of the reply are the four serial digits after the year and week.
            string deviceSerial = _reader.StxEtxRequest("1019").Substring(8, 4);
            DeviceInfo info = ReadDeviceInfo();
            // Presumably restarts the reader; the port is closed right afterwards because the
            // device goes away and comes back.
            _reader.StxEtxRequest("1000");
            _reader.Close();

            System.Threading.Thread.Sleep(timeToWaitBeforeDiscovery);

            // Throws if the device info read returned null.
            return DiscoverDevice(info.Name, deviceSerial, maxRetryAttempts, waitTimeBetweenAttempts);
        }

        private Device DiscoverDevice(string name, string serial, int maxRetryAttempts, int waitTimeBetweenAttempts)
        {
            Device[] devices;
            Device device;
            ConnectionType type = ConnectionType.All;

            // The search always covers serial, USB and TCP/IP, but only devices of the reader's
            // original connection type are matched.
            type = _reader.Device.Type;           

            int retry = maxRetryAttempts;
            do
            {
                System.Threading.Thread.Sleep(waitTimeBetweenAttempts);
                devices = Reader.GetPorts(ConnectionType.Serial | ConnectionType.Usb | ConnectionType.TcpIp);
                device = GetDevice(name, serial, type, devices);

                if (device != null)
                {
                    break;
                }
            } while (retry-- > 0);
            return device;
        }

        private static Device GetDevice(string name, string serial, ConnectionType type, Device[] devices)
        {
            // Devices are identified by a name of the form model name, hyphen, serial digits.
            string keyPhrase = name + "-" + serial;
            foreach (Device device in devices)
            {
                if (device.Name == keyPhrase && device.Type == type)
                {
                    return device;
                }
            }
            return null;
        }

        private static Device GetPort(string target, Device[] devices)
        {
            foreach (Device device in devices)
            {
                if (device.Target == target)
                {
                    return device;
                }
            }
            return null;
        }
    }
}
