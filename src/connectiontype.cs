/*
 * Flags enum of connection kinds, also used as a mask when filtering discovery results.
 */
using System;

namespace Quabera
{
    [Flags]
    public enum ConnectionType : UInt32
    {
        Unknown = 0x00000000,
        Serial = 0x00000001,
        Usb = 0x00000002,
        TcpIp = 0x00000004,
        Bluetooth = 0x00000008,
        BluetoothIn = 0x00000010,
        BluetoothDefaultIn = 0x00000020,
        All = 0xFFFFFFFF,
        /// <summary>
        /// 0x0F combines Serial, Usb, TcpIp and Bluetooth, while All sets every bit.
        /// </summary>
        Outgoing = 0x0000000F,
    }
}
