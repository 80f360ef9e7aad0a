/*
 * Holds the Reader through which derived transponder command sets send STX/ETX requests, and
 * provides their shared EAS alarm query.
 */
namespace Quabera
{
    public abstract class TransponderProtocolBase
    {
        protected Reader _reader;

        internal TransponderProtocolBase(Reader reader)
        {
            _reader = reader;
        }

        /// <summary>
        /// Sends the function number plus "n" and expects a 7-character reply whose last character
        /// is 'y' for an alarm. Any other length throws StxEtxException.
        /// </summary>
        protected bool EASAlarm(string functionNumber)
        {
            string reply = _reader.StxEtxRequest(functionNumber+"n");
            if(reply.Length == 7)
                return reply.Substring(6, 1) == "y";
            else
                throw new StxEtxException();
        }
    }
} 
