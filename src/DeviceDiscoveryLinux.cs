/*
 * Lists USB readers on Linux by walking the sysfs USB device directories and returning a Device
 * for each one whose vendor id is 0x197e and whose interface 1.0 has exactly one tty. The port is
 * the /dev path of that tty. Bluetooth search finds nothing on this platform.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quabera
{
    internal class DeviceDiscoveryLinux : DeviceDiscovery
    {
        protected override List<Device> SearchUsb()
        {
            Device dev;
            List<Device> devices = new List<Device>();

            foreach (string f in Directory.GetDirectories("/sys/bus/usb/devices"))
            {
                // Skips names that contain a colon, which in sysfs are interface entries rather
                // than devices, so only device directories with an idVendor file are opened.
                if (!f.Contains(':'))
                {
                    var stream = File.OpenRead(f + "/idVendor");
                    var reader = new StreamReader(stream);
                    // Only devices with vendor id 0x197e are read further.
                    if (UInt16.Parse(reader.ReadLine(), System.Globalization.NumberStyles.HexNumber) == (0x197e))
                    {
                        reader.Close();
                        stream.Close();
                        stream = File.OpenRead(f + "/product");
                        reader = new StreamReader(stream);
                        dev = new Device();
                        dev.Name = reader.ReadLine();
                        dev.Type = ConnectionType.Usb;
                        // The last path segment is the device name, e.g.
                        // "/sys/bus/usb/devices/1-2" gives "1-2", so the tty directory checked is
                        // ".../1-2/1-2:1.0/tty".
                        string name = f.Substring(f.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                        // The tty node under interface 1.0 gives the serial device name; a device
                        // without that directory has no tty.
                        string ttys = f + "/" + name + ":1.0/tty";
                        var subnodes = Directory.Exists(ttys) ? Directory.GetDirectories(ttys) : new string[0];
                        // The device is added only when exactly one tty exists; otherwise it is
                        // skipped.
                        if (subnodes.Length == 1)
                        {
                            // A single subnode such as ".../tty/ttyACM0" becomes the port
                            // "/dev/ttyACM0".
                            dev.Port = "/dev/" + subnodes[0].Substring(subnodes[0].LastIndexOf(Path.DirectorySeparatorChar) + 1);
                            reader.Close();
                            stream.Close();
                            devices.Add(dev);
                        }
                    }
                    reader.Close();
                }
            }

            return devices;
        }

        /// <summary>
        /// Always returns an empty list, so Bluetooth discovery yields no devices on Linux.
        /// </summary>
        protected override List<Device> SearchBluetooth(ConnectionType type)
        {
            return new List<Device>();
        }

    }
}
