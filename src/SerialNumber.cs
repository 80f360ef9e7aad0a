using System;

namespace Quabera
{
    /// <summary>
    /// Represents a serial number. It consists of a Year, a week and an additional number.
    /// </summary>
    public struct SerialNumber
    {
        /// <summary>
        /// Filled from fixed positions: two digits year, two digits week, four digits serial, e.g.
        /// "12340056" gives 12, 34, 56.
        /// </summary>
        private byte _year;
        private byte _week;
        private ushort _serial;

        internal SerialNumber(string src)
        {
            // Parse failures leave the field at zero rather than throwing, but a string shorter
            // than 8 characters makes Substring throw.
            byte.TryParse(src.Substring(0, 2), out _year);
            byte.TryParse(src.Substring(2, 2), out _week);
            ushort.TryParse(src.Substring(4, 4), out _serial);
        }
        /// <summary>
        /// Gets the year of this serial number.
        /// </summary>
        public byte Year { get { return _year; } }
        /// <summary>
        /// Gets the week of this serial number.
        /// </summary>
        public byte Week { get { return _week; } }
        /// <summary>
        /// Gets the Serial of this serial number.
        /// </summary>
        public ushort Serial { get { return _serial; } }
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="SerialNumber"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="SerialNumber"/>.</returns>
        public override string ToString()
        {
            // Zero-padded so the result has the same eight-digit layout it was parsed from.
            return _year.ToString("D2") + _week.ToString("D2") + _serial.ToString("D4");
        }
    }
}
