/*
 * Defines CAN FD frames and settings, and the casts that turn a base config into a CAN or CAN FD
 * config. CanFDInterfaceConfig extends the classic CAN config with data-phase timing.
 */
using System.Linq;

namespace TorvoTo.InterfaceDrivers.Common
{
    public class CanFDFrame : FrameBase
    {
        public bool IsExtended { get; set; }
        public bool BitRateSwitch { get; set; }
        public bool IsErrorPassive { get; set; }

        /// <summary>
        /// This is constant true, so every instance reports FD format.
        /// </summary>
        public bool FDF
        {
            get { return true; }
        }

        /// <summary>
        /// The flags argument is not read; IsExtended, BitRateSwitch and IsErrorPassive stay false
        /// until set.
        /// </summary>
        public CanFDFrame(int id, byte[] data,long time,int flags) : base(time)
        {
            Identifier = id;
            Data = data;
        }

        public override string ToString()
        {
            return $"ID: {Identifier}, FrameLength :{FrameLength}, Data: {{{string.Join(",",Data)}}}, Timestamp: {Timestamp}, " +
                   $" IsExtended: {IsExtended}, IsErrorFrame: {IsErrorFrame}";
        }
    }

    public class CanFDInterfaceConfig : CanInterfaceConfig
    {
        public FDType FDType { get; set; }
        public int DataPhaseBaudRate { get; set; }
        public int Tseg1_FD { get; set; }
        public int Tseg2_FD { get; set; }
        public int SynchronizationJumpWidth_FD { get; set; }
    }

    public static class Extensions
    {
        /// <summary>
        /// The `as` cast returns null when config is not a CanFDInterfaceConfig.
        /// </summary>
        public static CanFDInterfaceConfig AsCanFDConfig(this InterfaceConfigBase config)
        {
            return config as CanFDInterfaceConfig;
        }

        /// <summary>
        /// This also succeeds for CAN FD configs, since CanFDInterfaceConfig derives from
        /// CanInterfaceConfig.
        /// </summary>
        public static CanInterfaceConfig AsCanConfig(this InterfaceConfigBase config)
        {
            return config as CanInterfaceConfig;
        }
    }
}
