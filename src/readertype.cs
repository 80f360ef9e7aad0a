/*
 * Reader models keyed by a 16-bit code. On Windows, CreateUsbDevice casts four hex digits of the
 * USB path to this type. A code with no member still casts and prints as its number. The
 * bootloader uses the top bit, 0x8000.
 */
using System;

namespace Quabera
{
    public enum ReaderType : UInt16
    {
        SEC1500 = 1,
        SIH2100 = 3,
        SHT2002 = 4,
        SIR5000 = 5,
        SIH900 = 7,
        SEC1400 = 9,
        STK2720 = 12,
        STK2002 = 13,
        SIL9000 = 14,
        SIR900 = 15,
        STK2125 = 16,
        STK5200 = 17,
        SHL2100 = 18,
        SIL9200 = 19,
        STK2620 = 20,
        SIL2300 = 23,
        SEC2000 = 32,
        SIL9300 = 33,
        SIL1510 = 34,
        SIL9100 = 35,
        SIL2225 = 36,
        SBS2000 = 37,
        SIR9150IF = 38,
        SIR9150 = 41,
        STK2500 = 42,
        QuaberaGenericBootloader = 0x8000,
    }
}
