/*
 * Front end to the reader's tag buffer. Each method sends one STX/ETX request built from a fixed
 * function code and hex-encoded arguments, and the readers of data parse the reply after its first
 * four characters.
 */
using System;

namespace Quabera
{
    public class TagBuffer
    {
        private Reader _reader;

        internal TagBuffer(Reader reader) { _reader = reader; }

        public string ReadItem(ushort index)
        {
            // The index is sent as four hex digits, e.g. 10 gives "1070000A". The first four reply
            // characters are dropped.
            return _reader.StxEtxRequest("1070" + index.ToString("X4")).Substring(4);
        }

        /// <summary>
        /// The type goes as two hex digits and data is appended unchanged, e.g. type 3 with "AB"
        /// sends "107103AB".
        /// </summary>
        public void AddItem(byte type, String data)
        {
            _reader.StxEtxRequest("1071" + type.ToString("X2") + data);
        }

        public ushort GetItemCount()
        {
            // The reply after its first four characters is parsed as hex, e.g. "1072001F" gives
            // 31.
            return UInt16.Parse(_reader.StxEtxRequest("1072").Substring(4), System.Globalization.NumberStyles.HexNumber);
        }

        public void Clear()
        {
            _reader.StxEtxRequest("1073");
        }

        public void SetFilter(byte filter)
        {
            _reader.StxEtxRequest("1075" + filter.ToString("X2"));
        }

        public void Recover()
        {
            _reader.StxEtxRequest("E008");
        }

        public void Freeze()
        {
            _reader.StxEtxRequest("E009");
        }
    }
}
