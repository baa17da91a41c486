/*
 * Defines classic CAN settings and frames. CanInterfaceConfig adds bit timing, sampling, timeout
 * and echo values to the base config. CanFrame carries an identifier and payload, and FrameBase
 * turns its time into a timestamp.
 */
using System.Linq;

namespace TorvoTo.InterfaceDrivers.Common
{
    public class CanInterfaceConfig : InterfaceConfigBase
    {
        public int Tseg1 { get; set; }
        public int Tseg2 { get; set; }
        public int SampleCount { get; set; }
        public int SynchronizationJumpWidth { get; set; }
        public long ReadTimeout { get; set; }
        public long WriteTimeout { get; set; }
        public bool TxEcho { get; set; }
        public int NoSamp { get; set; }
    }

    public class CanFrame : FrameBase
    {
        public bool IsRemote { get; set; }
        public bool IsExtended { get; set; }

        /// <summary>
        /// The flags argument is not read, so IsRemote and IsExtended stay false until a caller
        /// sets them.
        /// </summary>
        public CanFrame(int id, byte[] data, long time, int flags) : base(time)
        {
            Identifier = id;
            Data = data;
        }

        /// <summary>
        /// Data must be non-null here, because FrameLength reads its length.
        /// </summary>
        public override string ToString()
        {
            return $"ID: {Identifier}, FrameLength :{FrameLength}, Data: {{{string.Join(",", Data)}}}, Timestamp: {Timestamp}, " +
                   $"IsRemote: {IsRemote}, IsExtended: {IsExtended}, IsErrorFrame: {IsErrorFrame}";
        }
    }
}
