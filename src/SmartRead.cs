using System.Threading;

namespace Quabera
{
    /// <summary>
    /// Provides smart read commands
    /// </summary>
    public class SmartRead
    {
        private Reader _reader;

        internal SmartRead(Reader reader)
        {
            _reader = reader;
        }

        /// <summary>
        /// Returns a string which includes the last queried or edited configuration.
        /// </summary>
        /// <returns>A string containing the configuration.</returns>
        public string GetConfiguration()
        {
            return _reader.StxEtxRequest("1068").Substring(4);
        }
        /// <summary>
        /// Sets the configuration. This overwrites configuration.
        /// </summary>
        /// <param name="src">The source.</param>
        /// <returns>Returns true if it was successfull, false if the transfer was interrupted.</returns>
        public bool SetConfiguration(string src)
        {
            // Positions count characters; the command sends them halved, since two hex digits make
            // one byte.
            ushort _pos = 0;
            // Sends four bytes (eight hex digits) per request; the last chunk is shortened to what
            // remains.
            ushort _len = 8;
            string _resp = "";

            while (_pos < src.Length)
            {
                if (_pos + _len > src.Length)
                    _len = (ushort)(src.Length - _pos);
                Thread.Sleep(1);
                // Header is offset and length in bytes, four hex digits each; e.g. position 8,
                // length 8 sends offset 0004, length 0004.
                _resp = _reader.StxEtxRequest("1069" + (_pos/2).ToString("X4") + (_len/2).ToString("X4") + src.Substring(_pos, _len));
                _pos += _len;
                // A rejected chunk interrupts the transfer.
                if (_resp != "106900")
                    break;
            }
            // True only when every chunk was accepted; an empty source sends nothing and returns
            // false.
            return _resp == "106900";
        }
        /// <summary>
        /// Suspends the smart read loop on the reader
        /// </summary>
        public void Suspend()
        {
            _reader.StxEtxEsc();
        }
        /// <summary>
        /// Resumes the smart read loop on the reader.
        /// </summary>
        public void Resume()
        {
            _reader.StxEtxRequest("1074");
        }
        /// <summary>
        /// Gets the last queried or edited configuration.
        /// </summary>
        /// <returns>A string containing the configuration.</returns>
        public string QueryConfiguration()
        {
            return _reader.StxEtxRequest("1076").Substring(4);
        }
        /// <summary>
        /// Switches the configuration to the specified one. Return the current one.
        /// </summary>
        /// <param name="name">The name of the configuration. If no name was specified the default configuration will be loaded.</param>
        /// <returns>The current configuration.</returns>
        public string SwitchConfiguration(string name = "")
        {
            return _reader.StxEtxRequest("1077" + name).Substring(4);
        }
        /// <summary>
        /// Gets all configurations
        /// </summary>
        /// <returns>An array of strings</returns>
        public string[] GetConfigurations()
        {
            // Walks the configurations by switching repeatedly until it is back at the one that
            // was active first, or at one it has already listed.
            string _first;
            string _current;
            System.Collections.Generic.List<string> _list = new System.Collections.Generic.List<string>();

            _first = QueryConfiguration();
            do
            {
                // Switching without a name loads the default configuration, so a sequence that
                // repeats without returning to the first one ends the walk too.
                _current = SwitchConfiguration();
                if (_list.Contains(_current))
                    break;
                _list.Add(_current);
            }
            while (_first != _current);

            return _list.ToArray();
        }
    }
}
