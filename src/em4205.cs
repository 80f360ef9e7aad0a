/*
 * Holds the EM4205 settings types (coding, data rate and a config struct) and per-word protection
 * flags, plus a command class that adds nothing to TransponderProtocolBase.
 */
using System;

namespace Quabera
{
    public enum Em4205Coding : byte
    {
        Manchester = 0,
        Biphase = 1,
    }

    public enum Em4205DataRate : byte
    {
        Rf64 = 64,
        Rf32 = 32,
    }

    public struct Em4205Config
    {
        public Em4205Coding coding;
        public Em4205DataRate datarate;
        public byte last;
    }

    /// <summary>
    /// Bit n marks word n for words 0 to 13, and bit 14 is the separate Protection flag, so several
    /// words combine with |.
    /// </summary>
    [Flags]
    public enum Em4205Protection : UInt16
    {
        Word00 = 0x0001,
        Word01 = 0x0002,
        Word02 = 0x0004,
        Word03 = 0x0008,
        Word04 = 0x0010,
        Word05 = 0x0020,
        Word06 = 0x0040,
        Word07 = 0x0080,
        Word08 = 0x0100,
        Word09 = 0x0200,
        Word10 = 0x0400,
        Word11 = 0x0800,
        Word12 = 0x1000,
        Word13 = 0x2000,
        Protection = 0x4000,
    }

    /// <summary>
    /// Provides the ISO 15693 EM 4205 commands.
    /// </summary>
    public class Em4205 : TransponderProtocolBase
    {
        /// <summary>
        /// Internal, so instances are created inside the library with the Reader that carries their
        /// requests.
        /// </summary>
        internal Em4205(Reader reader) : base(reader) { }
    }
}
