/*
 * Tag UID held as a byte array. It is built from a hex string or from bytes, printed back as
 * uppercase hex, indexed and enumerated byte by byte, and convertible to a long.
 */
using System;
using System.Globalization;
using System.Collections;

namespace Quabera
{
    public class Uid : IEnumerable
    {
        byte[] data;

        public Uid(string uid)
        {
            // Odd-length text throws FormatException, and each pair of characters becomes one
            // byte, e.g. "0A1B" gives {0x0A, 0x1B}. Non-hex characters make byte.Parse throw.
            if ((uid.Length & 0x01) == 0x01)
                throw new FormatException();
            data = new byte[(uid.Length >> 1)];
            for (int i = 0; i < uid.Length; i += 2)
                data[i >> 1] = byte.Parse(uid.Substring(i, 2), NumberStyles.HexNumber);
        }

        /// <summary>
        /// Keeps the caller's array itself, so later changes to it show in this Uid.
        /// </summary>
        public Uid(byte[] uid) { data = uid; }

        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (byte val in data)
                sb.Append(val.ToString("X2"));
            return sb.ToString();
        }

        public byte this[int index] { get { return data[index]; } }

        /// <summary>
        /// Reads the bytes big-endian, e.g. {0x01, 0x02} gives 258.
        /// </summary>
        public static explicit operator long(Uid uid)
        {
            long ret = 0;
            foreach (byte b in uid)
            {
                ret *= 256;
                ret += b;
            }

            return ret;
        }

        public IEnumerator GetEnumerator() { return data.GetEnumerator(); }
    }

}
