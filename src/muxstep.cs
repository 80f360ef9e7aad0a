namespace Quabera
{
    /// <summary>
    /// Antennas of the primary and the secondary multiplexer.
    /// </summary>
    public struct MuxStep
    {
        /// <summary>
        /// The antennas on the primary multiplexer.
        /// </summary>
        public byte PrimaryCnt;
        /// <summary>
        /// The antennas on the secondary multiplexer.
        /// </summary>
        public byte SecondaryCnt;
    }
}
