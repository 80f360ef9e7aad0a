using System;

namespace Quabera
{
    /// <summary>
    /// The exception that is thrown if the response could not be read due to a framing character missmatch.
    /// </summary>
    public class StxEtxFramingException : ApplicationException
    {
        string _resp;
        internal StxEtxFramingException(string resp)
            : base("Invalid framing character received.")
        {
            _resp = resp;
        }
        /// <summary>
        /// Gets the response. The response contains a framing character missmatch error.
        /// </summary>
        ///  <value>The response.</value>
        public string Response
        {
            get { return _resp; }
        }
    }
}
