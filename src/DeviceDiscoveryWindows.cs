/*
 * Lists readers on Windows from the registry. The USB search walks the usbser service's Enum list.
 * A device matching Vid_197e&Pid_0001 is taken as it is. Multi-CDC devices (Pid_0002 or Pid_0004)
 * are linked to a usbccgp composite parent whose ParentIdPrefix appears in the usbser instance
 * path. The port name comes from SERIALCOMM by usbser index. The Bluetooth search walks BTHMODEM's
 * Enum and reads each device's address. An all-zero address marks an incoming port, whose peer is
 * then looked up under the serial port service. Any exception ends a search silently and returns
 * the devices collected so far.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.Text;
using System.Linq;

namespace Quabera
{
    internal class DeviceDiscoveryWindows : DeviceDiscovery
    {
        protected override List<Device> SearchUsb()
        {
            List<Device> ret = new List<Device>();
            try
            {
                var usbser = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\usbser\Enum");
                if (usbser == null) return ret;
                // The Count value is read as text, and the entries are value names "0" to Count-1,
                // each holding a device instance path.
                var usbserCount = UInt16.Parse(usbser.GetValue("Count").ToString());
                for (uint i = 0; i < usbserCount; ++i)
                {
                    var usbserDevice = (string)usbser.GetValue(i.ToString());
                    if (IsUsbMultiCdc(usbserDevice))
                    {
                        var usbccgp = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\usbccgp\Enum");
                        var usbccgpCount = UInt16.Parse(usbccgp.GetValue("Count").ToString());
                        for(int n=0; n < usbccgpCount; ++n)
                        {
                            var ccgp = (string)usbccgp.GetValue(n.ToString());
                            if (IsUsbMultiCdc(ccgp))
                            {
                                // The composite parent's ParentIdPrefix is part of each child
                                // function's instance path, so a match ties this usbser entry to
                                // that parent.
                                var parentIdPrefix = (string)Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + ccgp).GetValue("ParentIdPrefix");
                                if (usbserDevice.Contains(parentIdPrefix))
                                {
                                    // The parent's instance path is passed for the name and serial
                                    // parsing, while the port is still found from the usbser index
                                    // i.
                                    ret.Add(CreateUsbDevice(i, ccgp));
                                }
                            }
                        }
                    }
                    // A single-function reader is parsed from its own usbser instance path.
                    if (usbserDevice.StartsWith(@"USB\Vid_197e&Pid_0001", StringComparison.OrdinalIgnoreCase))
                    {
                        ret.Add(CreateUsbDevice(i, usbserDevice));
                    }
                }
            }
            catch
            {
            }
            return ret;
        }

        bool IsUsbMultiCdc(string dev)
        {
            return dev.StartsWith(@"USB\Vid_197e&Pid_0002", StringComparison.OrdinalIgnoreCase) || 
                   dev.StartsWith(@"USB\Vid_197e&Pid_0004", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Parses fixed offsets of the instance path after the 22-character
        /// "USB\Vid_197e&amp;Pid_xxxx\" prefix. For example, instance id "0005000012345678" gives
        /// ReaderType 5 (SIR5000), serial "12345678" and the name "SIR5000-5678". A path shorter
        /// than 38 characters throws, and the surrounding catch then ends the search.
        /// </summary>
        Device CreateUsbDevice(uint usbserIndex, string usb)
        {
            Device dev = new Device();
            dev.ReaderType = (ReaderType)UInt16.Parse(usb.Substring(22, 4), System.Globalization.NumberStyles.HexNumber);
            dev.Name = dev.ReaderType.ToString() + "-" + usb.Substring(34, 4);
            try
            {
                // A serial that fails to parse is ignored, and SerialNumber keeps its default.
                dev.SerialNumber = new SerialNumber(usb.Substring(30, 8));
            }
            catch { }
            UInt16 trashValue;
            if (UInt16.TryParse(dev.Name, out trashValue))
                dev.Name = "Quabera USB Reader";
            dev.Port = GetUsbPortName(usbserIndex);
            dev.Type = ConnectionType.Usb;
            return dev;
        }

        string GetUsbPortName(uint port)
        {
            // The usbser index becomes a three-digit hex suffix, e.g. index 2 looks up
            // "\device\USBSER002", whose value is a COM port name.
            return (string)Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM").GetValue(@"\device\USBSER" + port.ToString("X3"));
        }

        protected override List<Device> SearchBluetooth(ConnectionType type)
        {
            List<Device> ret = new List<Device>();
            try
            {
                Device dev;
                RegistryKey modemIdSub = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\services\BTHMODEM\Enum");
                RegistryKey pnpIdSub = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\services\BTHPORT\Parameters\Devices");
                int len = 0;

                if (modemIdSub != null)
                    len = (int)modemIdSub.GetValue("Count");          //Device list length

                for (int i = 0; i < len; ++i)
                {
                    string pnp = (string)modemIdSub.GetValue(i + "");  //plug-and-play-ID               

                    var mac = GetMac(pnp);
                    dev = new Device();
                    dev.Port = GetPortName(pnp);
                    if(IsOutgoing(pnp))
                    {
                        //outgoing
                        dev.Mac = new PhysicalAddress(mac);
                        dev.Type = ConnectionType.Bluetooth;
                        dev.Name = GetDeviceName(mac);
                    }
                    else
                    {
                        //incoming
                        mac = GetAssocMac(pnp);
                        // GetAssocMac returns all zeros when no service entry matches this port,
                        // which is treated as the default incoming port.
                        if (mac.SequenceEqual(new byte[6]))
                        {
                            dev.Type = ConnectionType.BluetoothDefaultIn;
                            dev.Name = "Default In";
                        }
                        else
                        {
                            dev.Mac = new PhysicalAddress(mac);
                            dev.Type = ConnectionType.BluetoothIn;
                            dev.Name = GetDeviceName(mac);
                        }
                    }

                    // The requested type is a mask, e.g. Outgoing (0x0F) keeps Bluetooth (0x08)
                    // devices but drops BluetoothIn (0x10) and BluetoothDefaultIn (0x20).
                    if(type.HasFlag(dev.Type))
                        ret.Add(dev);
                }

            }
            catch
            {
                //something went wrong with our registry-access...
            }
            return ret;
        }

        bool IsOutgoing(string pnpid)
        {
            var mac = GetMac(pnpid);
            if (mac.SequenceEqual(new byte[6])) {
                return false;
            }
            return true;
        }

        byte[] GetMac(string pnpid)
        {            
            RegistryKey deviceSub = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\"+pnpid);
            byte[] ret = new byte[6];
            //get device mac
            string tmpId = deviceSub.OpenSubKey("Device Parameters").GetValue("Bluetooth_UniqueID").ToString();
            // The 12 hex digits after the first '#' are parsed two at a time into 6 bytes in text
            // order. Without a '#', IndexOf gives -1 and parsing starts at 0.
            string macStr = tmpId.Substring(tmpId.IndexOf('#')+1, 12);

            for (int i = 0; i < 6; ++i)
            {
                ret[i] = byte.Parse(macStr.Substring(2 * i, 2), System.Globalization.NumberStyles.HexNumber);
            }
            return ret;
        }

        byte[] GetAssocMac(string pnpid)
        {
            byte[] ret = new byte[6];
            // The key is the Serial Port Profile UUID, under which each local serial service has
            // one numbered subkey.
            RegistryKey guidSub = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\BTHPORT\Parameters\LocalServices\{00001101-0000-1000-8000-00805f9b34fb}");
            for (int i = 0; i < guidSub.SubKeyCount; ++i)
            {
                var subKey = guidSub.OpenSubKey(i + "");
                // PnpInstance is formatted as 8 hex digits, e.g. 0x1A2B gives "00001A2B", and is
                // compared case-insensitively with the last 8 characters of the PnP id. If several
                // subkeys match, the last one wins.
                if (((int)subKey.GetValue("PnpInstance")).ToString("X8").Equals(pnpid.Substring(pnpid.Length - 8), StringComparison.OrdinalIgnoreCase))
                {
                    //found our pnp
                    byte[] mac = (byte[])subKey.GetValue("AssocBdAddr");
                    for (int j = 0; j < 6; ++j)
                        ret[j] = mac[5 - j];    //inverse it as we gain a big endian number
                }
            }
            return ret;
        }

        string GetDeviceName(byte[] mac)
        {
            string macStr;
            RegistryKey macSubKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\services\BTHPORT\Parameters\Devices");
            macStr = "";
            for (int i = 0; i < 6; ++i)
                macStr += mac[i].ToString("X2");
            // The Devices subkey is named by the address as 12 uppercase hex digits. Its Name
            // value is a byte array decoded as ASCII, with NUL padding trimmed.
            return Encoding.ASCII.GetString((byte[])macSubKey.OpenSubKey(macStr).GetValue("Name")).Trim('\0');
        }

        string GetPortName(string pnpid)
        {
            // Reads the PortName assigned to this PnP instance, e.g. "COM5".
            return (string)Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + pnpid).OpenSubKey("Device Parameters").GetValue("PortName");
        }
    }
}
