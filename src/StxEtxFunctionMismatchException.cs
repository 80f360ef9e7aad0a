using System;

namespace Quabera
{
    /// <summary>
    /// The exception that is thrown if the response does not match the previous sent command.
    /// </summary>
    public class StxEtxFunctionMismatchException : ApplicationException
    {
        ushort _expected;
        ushort _received;
        string _cmd;
        string _resp;

        internal StxEtxFunctionMismatchException(string cmd, string resp) : base("The response does not match the command.")
        {
            _resp = resp;
            _cmd = cmd;

            // Both function numbers must be four hex digits, otherwise the constructor itself
            // throws.
            _expected = ushort.Parse(_cmd.Substring(0, 4), System.Globalization.NumberStyles.HexNumber);
            _received = ushort.Parse(_resp.Substring(0, 4), System.Globalization.NumberStyles.HexNumber);
        }
        /// <summary>
        /// Gets the expected function number (request).
        /// </summary>
        ///  <value>The function number expected.</value>
        public ushort Expected
        {
            get { return _expected; }
        }
        /// <summary>
        /// Gets the received function number (response).
        /// </summary>
        ///  <value>The function number received.</value>
        public ushort Received
        {
            get { return _received; }
        }
        /// <summary>
        /// Gets the command (request) that was sent to the reader.
        /// </summary>
        /// <value>The original command.</value>
        public string Command
        {
            get { return _cmd; }
        }
        /// <summary>
        /// Gets the response (answer) that was received from the reader.
        /// </summary>
        ///  <value>The response.</value>
        public string Response
        {
            get { return _resp; }
        }
    }
}
