using System;
using System.Linq;

namespace Quabera
{
    /// <summary>
    /// Provides access to method/function numbers supported by the reader.
    /// </summary>
    public class Supports
    {
        Reader _reader;
        ushort[] _functions;

        internal Supports(Reader r)
        {
            _reader = r;

            // When the reader rejects the query, the list is empty and every capability reports
            // false; a timeout is not caught.
            try { Init(); }
            catch (StxEtxException) { _functions = new ushort[0]; }
        }

        /// <summary>
        /// Gets a value indicating whether SmartRead is supported or not.
        /// </summary>
        /// <value><c>true</c> if smart read is supported; otherwise, <c>false</c>.</value>
        public bool SmartRead
            { get { return Function(0x1068); } }
        /// <summary>
        /// Gets a value indicating whether Tagbuffer is supported or not.
        /// </summary>
        /// <value><c>true</c> if tagbuffer is supported; otherwise, <c>false</c>.</value>
        public bool Tagbuffer
            { get { return Function(0x1070); } }
        /// <summary>
        /// Gets a value indicating whether Fifo is supported or not.
        /// </summary>
        /// <value><c>true</c> if fifo is supported; otherwise, <c>false</c>.</value>
        public bool Fifo
            { get { return Function(0x1078); } }
        /// <summary>
        /// Gets a value indicating whether LedControl is supported or not.
        /// </summary>
        /// <value><c>true</c> if ledcontrol is supported; otherwise, <c>false</c>.</value>
        public bool LedControl
            { get { return Function(0x2003); } }
        /// <summary>
        /// Gets a value indicating whether RealTimeClock is supported or not.
        /// </summary>
        /// <value><c>true</c> if realtimeclock is supported; otherwise, <c>false</c>.</value>
        public bool RealTimeClock
            { get { return Function(0x200A); } }
        /// <summary>
        /// Gets a value indicating whether Multiplexer is supported or not.
        /// </summary>
        /// <value><c>true</c> if the multiplexer is supported; otherwise, <c>false</c>.</value>
        public bool Multiplexer
            {
                get
                {
                    bool _returnvalue = false;
                    // Support alone is not enough; at least one antenna must be attached to the
                    // multiplexer.
                    if (Function(0x200C))
                    {
                        MuxStep _mux = _reader.PeripheryControl.GetAntennaMuxStatus();
                        if ((_mux.PrimaryCnt > 0) || (_mux.SecondaryCnt > 0))
                        {
                            _returnvalue = true;
                        }
                    }
                    return _returnvalue;
                }
            }
        /// <summary>
        /// Gets a value indicating whether the buzzer is supported or not.
        /// </summary>
        /// <value><c>true</c> if the buzzer is supported; otherwise, <c>false</c>.</value>
        public bool Buzzer
            { get { return Function(0x200F); } }
        /// <summary>
        /// Gets a value indicating whether the display is supported or not.
        /// </summary>
        /// <value><c>true</c> if the display is supported; otherwise, <c>false</c>.</value>
        public bool Display
            { get { return Function(0x2010); } }

        /// <summary>
        /// Looks up the list cached once at construction, so it does not query the reader again.
        /// </summary>
        public bool Function(ushort fn)
        {
            return _functions.Contains(fn);
        }

        private void Init()
        {
            if (_functions == null)
                _functions = _reader.SystemControl.GetSupportedFunctionNumbers();
        }
    }
}
