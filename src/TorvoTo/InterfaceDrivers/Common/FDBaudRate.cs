/*
 * Data-phase bit rates for CAN FD, in bits per second.
 */
namespace TorvoTo.InterfaceDrivers.Common
{
    public enum FDBaudRate
    {
        _500K = 500000,
        _1M = 1000000,
        _2M = 2000000,
        _4M = 4000000,
        _8M = 8000000
    }
}
