/*
 * Checks how the reader's STX/ETX requests report results, using simulator files that map each
 * command to a reply and an optional delay: a matching reply returns its payload, an unanswered
 * function raises a reader error, a reply for another function raises a mismatch.
 */
using System.Diagnostics;
using System.Text;
using Xunit;

namespace Quabera.Tests
{
    public class StxEtxTests
    {
        [Fact]
        public void RequestReturnsThePayloadAndReaderErrorsThrow()
        {
            Reader reader = Simulator.Open("1019\t101912340056", "1002\t1003");

            // Sends an STX byte and two characters with no ETX, then flushes, so the request below
            // is checked to still get the whole payload.
            reader.TransmitRaw(Encoding.ASCII.GetBytes("\x02" + "10"));
            reader.Flush();
            Assert.Equal("101912340056", reader.StxEtxRequest("1019"));
            // The simulator has no "1234" line, and the test expects FunctionNotSupported.
            StxEtxException error = Assert.Throws<StxEtxException>(() => reader.StxEtxRequest("1234"));
            Assert.Equal(StxEtxError.FunctionNotSupported, error.Code);
            // The simulator answers "1002" with "1003", so the expected and received function
            // numbers differ.
            StxEtxFunctionMismatchException mismatch = Assert.Throws<StxEtxFunctionMismatchException>(() => reader.StxEtxRequest("1002"));
            Assert.Equal(0x1002, mismatch.Expected);
            Assert.Equal(0x1003, mismatch.Received);
        }

        [Fact]
        public void SimulatorWaitsTheDelayOfTheLine()
        {
            Reader reader = Simulator.Open("1002\t1002\t400");

            Stopwatch watch = Stopwatch.StartNew();
            reader.SystemControl.InterfaceTest();
            // The third column of the simulator line sets a 400 ms delay.
            Assert.True(watch.ElapsedMilliseconds >= 400);
        }
    }
}
