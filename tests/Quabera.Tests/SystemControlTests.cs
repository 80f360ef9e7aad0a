/*
 * Runs each system control command against simulator replies and checks the values parsed from
 * them. A second file, opened without initialization, checks that replies of other lengths change
 * or void the results.
 */
using System;
using System.Net;
using Xunit;

namespace Quabera.Tests
{
    public class SystemControlTests
    {
        [Fact]
        public void SystemControlCommands()
        {
            SystemControl control = Simulator.Open(
                "1002\t1002", "1003FFFF\t1003", "1003FFFE\t1003", "10032580\t1003",
                "100A\t100A0A00", "100E\t100E10021019", "100E1019\t100E1019", "100E1234\t100E",
                "101005\t1010000A", "101105000A\t1011", "1019\t101912340056", "102D\t102DSIL1510 V3.00",
                "1037\t103701C0A80002FFFFFF00C0A80001", "E000\tE000", "E002\tE002").SystemControl;

            control.InterfaceTest();
            // Each of these three rates has a "1003" line in the simulator.
            control.SetBaudRate(115200);
            control.SetBaudRate(230400);
            control.SetBaudRate(9600);
            // For 460800 the test expects NotSupportedException.
            Assert.Throws<NotSupportedException>(() => control.SetBaudRate(460800));
            Assert.Equal(TagType.ICode | TagType.Iso15693, control.GetSupportedTagTypes());
            // Reply "100E10021019" holds the numbers as four hex digits each.
            Assert.Equal(new ushort[] { 0x1002, 0x1019 }, control.GetSupportedFunctionNumbers());
            Assert.True(control.IsSupportedFunction(0x1019));
            // "100E1234" gets the bare "100E" reply, while "100E1019" gets an echo.
            Assert.False(control.IsSupportedFunction(0x1234));
            // Reply "1010000A" gives hex 000A, which is 10.
            Assert.Equal(10, control.RequestSystemSetting((GlobalSetting)5));
            control.EditSystemSetting(5, 10);
            SerialNumber serial = control.ReadSerial();
            // Reply "101912340056" gives year 12, week 34, serial 56.
            Assert.Equal((12, 34, 56), (serial.Year, serial.Week, serial.Serial));
            Assert.Equal("12340056", serial.ToString());
            DeviceInfo info = control.ReadDeviceInfo();
            Assert.Equal(("SIL1510", "V3.00"), (info.Name, info.Version));
            NetworkInterfaceConfig network = control.GetNetworkInterfaceConfiguration();
            Assert.True(network.IsDhcp);
            Assert.Equal(IPAddress.Parse("192.168.0.2"), network.IpAddress);
            Assert.Equal(IPAddress.Parse("255.255.255.0"), network.NetworkMask);
            Assert.Equal(IPAddress.Parse("192.168.0.1"), network.DefaultGateway);
            control.RecoverFactorySettings();
            control.FreezeCurrentSettings();
        }

        [Fact]
        public void RepliesOfOtherLengths()
        {
            // This file has no standard info line, so the reader is built with init: false.
            string path = Simulator.Write("1001\t1001AB", "100A\t100A0A000400", "1037\t103701C0A80002");
            SystemControl control = new Reader(path, init: false).SystemControl;

            // Reply "1001AB" is shorter than a name and version, and the test expects null.
            Assert.Null(control.ReadDeviceInfo());
            // An extra "04" byte after "0A00" adds Mode3.
            Assert.Equal(TagType.ICode | TagType.Iso15693 | TagType.Mode3, control.GetSupportedTagTypes());
            // The network reply stops after the IP address, so the test expects null.
            Assert.Null(control.GetNetworkInterfaceConfiguration());
        }
    }
}
