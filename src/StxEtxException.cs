using System;

namespace Quabera
{
    /// <summary>
    /// The exception that is thrown if the reader returns an error message.
    /// </summary>
    public class StxEtxException : ApplicationException
    {
        StxEtxError _code;
        string _resp;

        internal StxEtxException(string resp)
            : base(((StxEtxError)byte.Parse(resp.Substring(6, 2), System.Globalization.NumberStyles.HexNumber)).ToString())
        {
            _code = (StxEtxError)byte.Parse(resp.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
            _resp = resp;
        }

        internal StxEtxException()
            : base(StxEtxError.UnspecifiedError.ToString())
        {
            _code = StxEtxError.UnspecifiedError;
        }
        /// <summary>
        /// Gets the error code that was returned by the reader.
        /// </summary>
        /// <value>The error code.</value>
        public StxEtxError Code
        {
            get { return _code; }
        }
        /// <summary>
        /// Gets the response. The response contains an error message.
        /// </summary>
        ///  <value>The response.</value>
        public string Response
        {
            get { return _resp; }
        }
    }
}
