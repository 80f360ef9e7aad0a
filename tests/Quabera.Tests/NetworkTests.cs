/*
 * Runs the Reader against the loopback reader on port 2101: opening by address and by Device,
 * checksum and status errors, raw reads and writes, the device searches, and reset with
 * rediscovery. The Port 2101 collection runs these tests one at a time on one shared instance, so
 * the constructor resets its table, status and checksum first.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Quabera.Tests
{
    [Collection("Port 2101")]
    public class NetworkTests
    {
        private LoopbackReader _loopback;

        public NetworkTests(LoopbackReader loopback)
        {
            _loopback = loopback;
            _loopback.Reset();
        }

        [Fact]
        public void OpensAReaderByAddressAndByDevice()
        {
            Reader reader = new Reader(IPAddress.Loopback);

            // ToString joins the model name and the version, both split from the 1001 reply
            // SIL1500 V2.10.
            Assert.Equal("SIL1500 V2.10", reader.ToString());
            Assert.Equal(ConnectionType.TcpIp, reader.ConnectionType);
            Assert.Equal("127.0.0.1", reader.TargetName);
            Assert.Equal(IPAddress.Loopback, reader.Device.Address);
            reader.Close();
            Assert.False(reader.IsConnected);
            reader.Open();
            Assert.True(reader.IsConnected);

            Device device = new Device() { Type = ConnectionType.TcpIp, Address = IPAddress.Loopback };
            Reader byDevice = new Reader(device);
            // The Reader keeps the given Device object itself, not a copy.
            Assert.Same(device, byDevice.Device);
            Assert.Equal(ConnectionType.TcpIp, byDevice.ConnectionType);
            Assert.Equal("SIL1500", byDevice.Name);
        }

        [Fact]
        public void BadChecksumAndStatusThrow()
        {
            Reader reader = new Reader(IPAddress.Loopback);
            // The checksum XORs every reply character from the status on (ACK, STX, 1002, ETX);
            // BadChecksum flips its lowest bit, so the exception reports right and right ^ 1.
            byte right = (byte)LoopbackReader.Checksum("\x06\x02" + "1002\x03");

            _loopback.BadChecksum = true;
            StxEtxChecksumException bad = Assert.Throws<StxEtxChecksumException>(() => reader.StxEtxRequest("1002"));
            Assert.Equal(right, bad.Expected);
            Assert.Equal(right ^ 1, bad.Received);
            _loopback.BadChecksum = false;
            // A NAK in place of the ACK status fails the framing check instead of the checksum
            // check.
            _loopback.Status = '\x15';
            Assert.Throws<StxEtxFramingException>(() => reader.StxEtxRequest("1002"));
        }

        [Fact]
        public async Task RawInputAndOutput()
        {
            Reader reader = new Reader(IPAddress.Loopback);

            _loopback.Send("E0040100" + Environment.NewLine);
            Assert.Equal("E0040100", reader.ReadLine());
            string reply = "\x06\x02" + "101912340056\x03";
            reply += LoopbackReader.Checksum(reply);
            reader.TransmitRaw(Encoding.ASCII.GetBytes(LoopbackReader.Frame("1019")));
            // ReadChar takes only the ACK status; the pause lets the rest of the frame arrive so
            // ReadExisting returns all of it.
            Assert.Equal(reply[0], reader.ReadChar());
            Thread.Sleep(200);
            Assert.Equal(reply.Substring(1), reader.ReadExisting());

            _loopback.Send("E004");
            _loopback.Hangup();
            // After a partial line and a hangup, ReadLine throws InvalidOperationException;
            // WaitAsync fails the test after five seconds if the call blocks instead.
            Exception closed = await Task.Run(() => Record.Exception(() => reader.ReadLine())).WaitAsync(TimeSpan.FromSeconds(5));
            Assert.IsType<InvalidOperationException>(closed);
        }

        [Fact]
        public void SearchesFindUsbTcpIpAndSerialReaders()
        {
            Device usb = Assert.Single(Reader.GetUsbPorts());
            Assert.Equal("SIL1500-0056", usb.Name);
            Assert.Equal("/dev/ttyACM0", usb.Port);
            Assert.Equal(ConnectionType.Usb, usb.Type);

            // The search sends the 1001 probe and collects replies for 300 ms; the loopback
            // answers with its name, and the sender's address becomes the Device's.
            Device tcp = Assert.Single(Reader.GetTcpIpPorts(300));
            Assert.Equal(LoopbackReader.Name, tcp.Name);
            Assert.Equal(IPAddress.Loopback, tcp.Address);
            Assert.Equal(ConnectionType.TcpIp, tcp.Type);

            Device[] serial = Reader.GetSerialPorts();
            Assert.Equal(SerialPort.GetPortNames(), serial.Select(d => d.Port));
            Assert.All(serial, d => Assert.Equal((ConnectionType.Serial, d.Port), (d.Type, d.Name)));

            Device[] all = Reader.GetPorts(ConnectionType.All, 300);
            // The two entries beyond the serial ports are the single USB device and the single
            // TCP/IP device.
            Assert.Equal(serial.Length + 2, all.Length);
            Assert.Contains(all, d => d.Type == ConnectionType.Usb);
            Assert.Contains(all, d => d.Type == ConnectionType.TcpIp);
            Assert.Empty(Reader.GetBluetoothPorts(true, true, true));
        }

        [Fact]
        public void ResetFindsTheReaderAgain()
        {
            Reader reader = new Reader(IPAddress.Loopback);

            Device found = reader.SystemControl.ResetAndRediscoverDevice(10, 1, 10);
            Assert.Equal(LoopbackReader.Name, found.Name);
            Assert.Equal(ConnectionType.TcpIp, found.Type);
            Assert.Equal(IPAddress.Loopback, found.Address);
            // The loopback recorded command 1000 from the reset, and the old reader is left
            // disconnected.
            Assert.Contains("1000", _loopback.Received);
            Assert.False(reader.IsConnected);
        }
    }
}
