namespace Quabera
{
    /// <summary>
    /// Provides the periphery control commands.
    /// </summary>
    public class PeripheryControl
    {
        private Reader _reader;

        internal PeripheryControl(Reader reader)
        {
            _reader = reader;
        }

        /// <summary>
        /// Gets the number of antennas on the primary and on the secondary multiplexer.
        /// </summary>
        /// <returns>The antenna counts.</returns>
        public MuxStep GetAntennaMuxStatus()
        {
            string _resp = _reader.StxEtxRequest("200C");
            MuxStep _mux = new MuxStep();
            _mux.PrimaryCnt = Util.GetByte(_resp, 4);
            _mux.SecondaryCnt = Util.GetByte(_resp, 6);
            return _mux;
        }
    }
}
