/*
 * Opens readers on simulator files and checks the device info they report, the target name and
 * connection type, the Delay set by init, and which targets the Reader constructor rejects.
 */
using System;
using Xunit;

namespace Quabera.Tests
{
    public class ReaderTests
    {
        [Fact]
        public void OpensAndInitializesASimulatedReader()
        {
            string path = Simulator.Write(Simulator.Info);
            // The path is an existing file that is neither an IP address nor a serial port name,
            // so Connection.Create gives a simulator connection.
            Reader reader = new Reader(path);

            Assert.Equal("SIL1500", reader.Name);
            Assert.Equal("V2.10", reader.Version);
            Assert.Equal("SIL1500 V2.10", reader.ToString());
            Assert.True(reader.IsConnected);
            Assert.Equal("Simulator (" + path + ")", reader.TargetName);
            Assert.Equal(ConnectionType.Unknown, reader.ConnectionType);
            Assert.Equal(50, reader.Delay);
            reader.Close();
            Assert.False(reader.IsConnected);
            reader.Open();
            Assert.True(reader.IsConnected);
        }

        [Fact]
        public void WithoutInitTheDeviceInfoIsReadOnRequest()
        {
            Reader reader = new Reader(new Device() { Port = Simulator.Write(Simulator.Info) }, init: false);

            // Without init, Delay stays 0 and the device info is read only by InitDeviceInfo; with
            // init, Delay was 50.
            Assert.Equal(0, reader.Delay);
            reader.InitDeviceInfo();
            Assert.Equal("SIL1500 V2.10", reader.ToString());
        }

        [Fact]
        public void TargetsPickTheirConnection()
        {
            // A path under /dev/ is a serial port, which can't be opened here; anything that is no
            // address, port or file gives no connection at all.
            Assert.Throws<UnauthorizedAccessException>(() => new Reader("/dev/quabera-none"));
            // Connection.Create returns null for this target, and the constructor then fails with
            // NullReferenceException.
            Assert.Throws<NullReferenceException>(() => new Reader("quabera-none"));
        }
    }
}
