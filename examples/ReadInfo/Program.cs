/*
 * Prints a reader's device info, serial number, supported tag types, tag buffer item count and
 * smart read configuration, with the library's trace log echoed to the console. args[0] must be a
 * target that Connection.Create accepts.
 */
using System;
using System.Diagnostics;
using Quabera;

namespace ReadInfo
{
    /// <summary>
    /// Opens a reader on the simulator file given as the first argument and prints its info.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // Added before the Reader is built, so the lines logged by its constructor reach the
            // console too.
            Trace.Listeners.Add(new ConsoleTraceListener());
            Reader reader = new Reader(args[0]);

            Console.WriteLine("Reader: " + reader);
            Console.WriteLine("Serial number: " + reader.SystemControl.ReadSerial());
            TagType supported = reader.SystemControl.GetSupportedTagTypes();
            foreach (TagType type in Enum.GetValues(typeof(TagType)))
            {
                if (supported.HasFlag(type))
                    Console.WriteLine("Supported tag type: " + type.GetDisplayString());
            }
            Console.WriteLine("Tag buffer items: " + reader.Tagbuffer.GetItemCount());
            Console.WriteLine("Smart read configuration: " + reader.SmartRead.GetConfiguration());
            reader.Close();
        }
    }
}
