/*
 * EPC Class 1 Gen 2 memory banks, numbered 0 to 3 as in that standard.
 */
namespace Quabera
{
    public enum Gen2Bank : byte
    {
        Reserved = 0,
        Epc = 1,
        Tid = 2,
        User = 3,
    }
}
