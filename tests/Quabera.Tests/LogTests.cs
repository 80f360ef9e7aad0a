/*
 * Checks that a trace listener receives the Reader's log: the new-instance line with library info
 * and target, the TX and RX lines of one 1001 exchange, and a line starting with SYN received.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using Xunit;

namespace Quabera.Tests
{
    public class LogTests
    {
        private class Lines : TraceListener
        {
            public readonly ConcurrentQueue<string> All = new ConcurrentQueue<string>();

            public override void Write(string message) { }

            public override void WriteLine(string message) { All.Enqueue(message); }
        }

        [Fact]
        public void ATraceListenerSeesTheExchange()
        {
            Lines lines = new Lines();
            string path = Simulator.Write(Simulator.Info);
            // Added only after the simulator file is written, and removed in finally, because
            // Trace.Listeners is shared by every later test.
            Trace.Listeners.Add(lines);
            try
            {
                new Reader(path).StxEtxRequest("1001");
            }
            finally
            {
                Trace.Listeners.Remove(lines);
            }

            Assert.Contains(Util.GetLibraryInfo() + " " + path, lines.All);
            Assert.Contains("TX > 1001", lines.All);
            Assert.Contains("RX < 1001SIL1500 V2.10", lines.All);
            Assert.Contains(lines.All, line => line.StartsWith("SYN received: "));
        }
    }
}
