/*
 * Declares byte-sized CRC modes and connection states whose channel bits add onto the port bit, so
 * Channel1Ready is 3 and ChannelsReady is 7.
 */
namespace Driver
{
    public enum CrcMode : byte
    {
        Off = 0,
        HwCrc = 1,
        SwCrc = 2
    };

    public enum ConnectionState
    {
        Disconnected      = 0,
        PortConnected     = 1,
        Channel1Ready     = 1 + (1 << 1),
        Channel2Ready     = 1 + (1 << 2),
        ChannelsReady     = 1 + (1 << 1) + (1 << 2),
    }
}
