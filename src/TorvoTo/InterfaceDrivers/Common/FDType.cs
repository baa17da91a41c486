/*
 * Chooses ISO or non-ISO CAN FD framing for CanFDInterfaceConfig.
 */
namespace TorvoTo.InterfaceDrivers.Common
{
    public enum FDType
    {
        ISO,
        NONISO
    }
}
