/*
 * Byte error codes of the STX/ETX protocol. No member exists for 0x07 or for 0x0A–0x0F, so such a
 * byte casts and prints as its number.
 */
namespace Quabera
{
    public enum StxEtxError : byte
    {
        UnspecifiedError = 0x00,
        CommonSystemError = 0x01,
        InvalidFunctionNumber = 0x02,
        FunctionNotSupported = 0x03,
        SyntaxErrorInParameter = 0x04,
        InvalidParameterValue = 0x05,
        NoLogDataAvailable = 0x06,
        DeviceNotReady = 0x08,
        BufferOverflow = 0x09,
        TagWriteReadError = 0x10,
        PasswordError = 0x11,
        ErrorExecutingFunction = 0x12,
        AntennaError = 0x13,
        SystemOverheat = 0x14,
    }
}
