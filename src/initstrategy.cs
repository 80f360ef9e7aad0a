/*
 * Byte-sized enum of three initialization strategies, numbered 0 to 2.
 */
namespace Quabera
{
    public enum InitStrategy : byte
    {
        Default = 0,
        DetectCurrent = 1,
        FindFastest = 2,
    }
}
