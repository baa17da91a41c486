/*
 * Status codes that IInterface methods return. OK is zero, and each failure or state condition,
 * such as not opened or already connected, has its own positive value.
 */
namespace TorvoTo.InterfaceDrivers.Common
{
    public enum InterfaceResult
    {
        OK = 0,
        InterfaceNotPowered = 1,
        NotInitialised = 2,
        InternalError = 3,
        NotFound = 4,
        OutOfMemory = 5,
        NoAvailableChannels = 6,
        Internal3rdPartyDriverError = 7,
        FailedToSetBitrate = 8,
        Unknown = 9,
        InterfaceNotReady = 10,
        InterfaceNotConnected = 11,
        InterfaceAlreadyConnected = 12,
        NoMsg = 13,
        ErrorFrame = 14,
        ÏnterfaceAlreadyOpened = 15,
        InterfaceNotOpened = 16
    }
}
