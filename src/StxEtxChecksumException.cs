using System;

namespace Quabera
{
    /// <summary>
    /// The exception that is thrown if the response could not be read due to a checksum error.
    /// </summary>
    public class StxEtxChecksumException : ApplicationException
    {
        string _resp;
        byte _expected;
        byte _received;
        internal StxEtxChecksumException(string resp)
            : base("Checksum mismatch.")
        {
            _resp = resp;
            // The last character of the frame is the checksum the reader sent.
            _received = (byte)resp[resp.Length - 1];
            // The checksum of everything received before it.
            _expected = (byte)Reader.Checksum(resp.Substring(0, resp.Length - 1));
        }
        /// <summary>
        /// Gets the response. The response contains a checksum error.
        /// </summary>
        /// <value>The response.</value>
        public string Response
        {
            get { return _resp; }
        }
        /// <summary>
        /// Gets the expected checksum.
        /// </summary>
        public byte Expected
        {
            get { return _expected; }
        }
        /// <summary>
        /// Gets the received checksum.
        /// </summary>
        /// <value>The received.</value>
        public byte Received
        {
            get { return _received; }
        }
    }
}
