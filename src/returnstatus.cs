/*
 * Byte-sized status codes 0 to 11, where 0 is OK and each other value names a failure kind.
 */
namespace Quabera
{
    public enum ReturnStatus : byte
    {
        OK = 0,
        NoLabel = 1,
        CrcError = 2,
        WeakCollision = 3,
        NoActOk = 4,
        WrongSnr = 5,
        Protected = 6,
        Failes = 7,
        NoBlock = 8,
        CmdError = 9,
        GenError = 10,
        VerError = 11,
    }
}
