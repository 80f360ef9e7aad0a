/*
 * Checks the Supports flags, the antenna multiplexer status, the tag buffer and the smart read
 * commands on readers that Simulator.Open builds from tab-separated command strings, asserting the
 * values each call parses from its reply.
 */
using System;
using System.Threading.Tasks;
using Xunit;

namespace Quabera.Tests
{
    public class CommandGroupTests
    {
        [Fact]
        public void SupportsListsTheReadersFunctions()
        {
            Reader reader = Simulator.Open("100E\t100E10681070200C", "200C\t200C0302");

            Assert.True(reader.Supports.SmartRead);
            Assert.True(reader.Supports.Tagbuffer);
            Assert.False(reader.Supports.Fifo);
            Assert.True(reader.Supports.Multiplexer);
            // GetAntennaMuxStatus reads the bytes at offsets 4 and 6 of the 200C reply, here 03
            // and 02, which gives (3, 2).
            MuxStep mux = reader.PeripheryControl.GetAntennaMuxStatus();
            Assert.Equal((3, 2), (mux.PrimaryCnt, mux.SecondaryCnt));
        }

        [Fact]
        public void MultiplexerNeedsAnAntennaAndARefusedListSupportsNothing()
        {
            // 200C is listed, but its reply reports no antennas on either multiplexer, so
            // Multiplexer is false; with no strings at all, SmartRead is false as well.
            Assert.False(Simulator.Open("100E\t100E200C", "200C\t200C0000").Supports.Multiplexer);
            Assert.False(Simulator.Open().Supports.SmartRead);
        }

        [Fact]
        public void TagBufferCommands()
        {
            TagBuffer buffer = Simulator.Open("1072\t10720003", "1070000A\t1070E0040100", "107101E004\t1071",
                "1073\t1073", "107502\t1075", "E008\tE008", "E009\tE009").Tagbuffer;

            Assert.Equal(3, buffer.GetItemCount());
            // Item 10 goes out as 1070000A, with the index as four hex digits, and the reply's
            // text after 1070 comes back.
            Assert.Equal("E0040100", buffer.ReadItem(10));
            buffer.AddItem(1, "E004");
            buffer.Clear();
            buffer.SetFilter(2);
            buffer.Recover();
            buffer.Freeze();
        }

        [Fact]
        public async Task SmartReadCommands()
        {
            // SetConfiguration sends the hex data in chunks of at most four bytes, each with its
            // offset and length, e.g. 0102030405060708AB goes out as 01020304 at 0000, 05060708 at
            // 0004 and AB at 0008; 106900 replies give true, and a 106901 reply gives false.
            SmartRead smart = Simulator.Open("1068\t1068ABCD", "1076\t1076CFG1", "1077CFG2\t1077CFG2", "1077\t1077CFG1",
                "10690000000401020304\t106900", "10690004000405060708\t106900", "106900080001AB\t106900",
                "106900000001AB\t106901", "10690000000409080706\t106901", "1069000400010E\t106900").SmartRead;

            Assert.Equal("ABCD", smart.GetConfiguration());
            Assert.Equal("CFG1", smart.QueryConfiguration());
            Assert.Equal("CFG2", smart.SwitchConfiguration("CFG2"));
            Assert.Equal(new string[] { "CFG1" }, smart.GetConfigurations());
            Assert.True(smart.SetConfiguration("0102030405060708AB"));
            Assert.False(smart.SetConfiguration("AB"));
            Assert.False(smart.SetConfiguration("090807060E"));

            SmartRead otherActive = Simulator.Open("1076\t1076CFG2", "1077\t1077CFG1").SmartRead;
            string[] list = await Task.Run(() => otherActive.GetConfigurations()).WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(new string[] { "CFG1" }, list);
        }
    }
}
