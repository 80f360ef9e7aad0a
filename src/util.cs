/*
 * Helpers that build version strings from assembly metadata, format parameter characters for
 * STX/ETX requests, and parse fixed-width hex fields from replies.
 */
using System;

namespace Quabera
{
    public class Util
    {
        /// <summary>
        /// Version of the assembly that defines Reader.
        /// </summary>
        public static string GetAssemblyVersion() { return typeof(Reader).Assembly.GetName().Version.ToString(); }
        public static string GetAssemblyVersion(object obj) { return obj.GetType().Assembly.GetName().Version.ToString(); }

        public static string GetLibraryInfo()
        {
            return "Quabera STX/ETX .NET Library (v" + GetAssemblyVersion() + ")";
        }
        
        /// <summary>
        /// Gives 'c' for cumulative and 's' otherwise, uppercased when hfreset is false, e.g.
        /// cumulative without reset gives 'C'.
        /// </summary>
        internal static char GetInventoryParam(bool cumulative, bool hfreset = true)
        {
            char result = cumulative ? 'c' : 's';
            if (!hfreset)
                result = Char.ToUpper(result);
            return result;
        }

        /// <summary>
        /// Prefixes the UID's hex with "a", e.g. bytes E0 04 give "aE004". A null UID gives "n".
        /// </summary>
        internal static string GetTagAdressParam(Uid uid)
        {
            if (uid != null)
                return "a" + uid;
            else
                return "n";
        }

        /// <summary>
        /// Each parser reads a fixed number of hex characters at offset: 2 for a byte, 4 for the
        /// 16-bit types and 8 for uint.
        /// </summary>
        internal static byte GetByte(string src, int offset = 0) { return Byte.Parse(src.Substring(offset, 2), System.Globalization.NumberStyles.HexNumber); }
        /// <summary>
        /// Parses as two's complement, e.g. "FFFE" gives -2.
        /// </summary>
        internal static short GetShort(string src, int offset = 0) { return Int16.Parse(src.Substring(offset, 4), System.Globalization.NumberStyles.HexNumber); }
        internal static ushort GetUShort(string src, int offset = 0) { return UInt16.Parse(src.Substring(offset, 4), System.Globalization.NumberStyles.HexNumber); }
        internal static uint GetUInt(string src, int offset = 0) { return UInt32.Parse(src.Substring(offset, 8), System.Globalization.NumberStyles.HexNumber); }
    }
}
