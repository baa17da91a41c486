using System;

namespace TorvoTo.InterfaceDrivers.Common
{
    /// <summary>
    /// Flags, so several states can be set at once and must be tested with bitwise checks.
    /// </summary>
    [Flags]
    public enum InterfaceStateEnum : long
    {
        /// <summary>
        /// Error passive.
        /// </summary>
        Error_Passive = 0x0001,
        /// <summary>
        /// Bus off.
        /// </summary>
        Bus_Off = 0x0002,
        /// <summary>
        /// Error warning.
        /// </summary>
        Error_Warning = 0x0004,
        /// <summary>
        /// Error active.
        /// </summary>
        Error_Active = 0x0008,
        /// <summary>
        /// Tx pending.
        /// </summary>
        Tx_Pending = 0x0010,
        /// <summary>
        /// Rx pending.
        /// </summary>
        Rx_Pending = 0x0020,
        /// <summary>
        /// Reserved.
        /// </summary>
        Reserved_1 = 0x0040,
        /// <summary>
        /// Transmitter status error.
        /// </summary>
        TxErr = 0x0080,
        /// <summary>
        /// Receiver status error.
        /// </summary>
        RxErr = 0x0100,
        /// <summary>
        /// HW message overrun.
        /// </summary>
        Hw_Overrun = 0x0200,
        /// <summary>
        /// SW fifo full.
        /// </summary>
        Sw_Overrun = 0x0400,
        /// <summary>
        /// Message lost in either HW or SW.
        /// </summary>
        Overrun = Hw_Overrun | Sw_Overrun,
    }
}
