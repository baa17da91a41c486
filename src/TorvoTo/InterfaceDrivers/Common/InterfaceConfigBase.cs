/*
 * Base settings for CAN configs: silent mode is off and the bit rate is 500000 unless changed.
 */
namespace TorvoTo.InterfaceDrivers.Common
{
    public class InterfaceConfigBase
    {
        public bool SilentMode { get; set; } = false;
        /// <summary>
        /// Default BaudRate.
        /// </summary>
        public int BaudRate { get; set; } = 500000;
    }
}
