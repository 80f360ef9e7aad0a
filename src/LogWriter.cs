using System.Diagnostics;

namespace Quabera
{
    /// <summary>
    /// Writes the log through System.Diagnostics.Trace, so it goes to every trace listener.
    /// </summary>
    internal class LogWriter
    {
        /// <summary>
        /// Writes the library information and the target of a new Reader.
        /// </summary>
        public void WriteNewInstance(string target)
        {
            Trace.WriteLine(Util.GetLibraryInfo() + " " + target);
        }
        /// <summary>
        /// Writes a sent command.
        /// </summary>
        public void WriteTx(string data)
        {
            Trace.WriteLine("TX > " + data);
        }
        /// <summary>
        /// Writes a received response.
        /// </summary>
        public void WriteRx(string data)
        {
            Trace.WriteLine("RX < " + data);
        }
        /// <summary>
        /// Writes a message.
        /// </summary>
        public void Write(string message)
        {
            Trace.WriteLine(message);
        }
        /// <summary>
        /// Writes a title and its data.
        /// </summary>
        public void Write(string title, string data)
        {
            Trace.WriteLine(title + ": " + data);
        }
        /// <summary>
        /// Indents the following lines one level more.
        /// </summary>
        public void Indent()
        {
            Trace.Indent();
        }
        /// <summary>
        /// Indents the following lines one level less.
        /// </summary>
        public void Unindent()
        {
            Trace.Unindent();
        }
    }
}
