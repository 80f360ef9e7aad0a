using System.IO;
using Quabera;

namespace Quabera.Tests
{
    /// <summary>
    /// Writes simulator files ("COMMAND<TAB>RESPONSE[<TAB>DELAY_MS]" a line) for the tests.
    /// </summary>
    static class Simulator
    {
        public const string Info = "1001\t1001SIL1500 V2.10";

        public static string Write(params string[] lines)
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// Opens and initializes a Reader on a file of the lines and the device info.
        /// </summary>
        public static Reader Open(params string[] lines)
        {
            string[] all = new string[lines.Length + 1];
            all[0] = Info;
            lines.CopyTo(all, 1);
            return new Reader(Write(all));
        }
    }
}
