using TorvoTo._1000baseT1.Api.Misc;

namespace TorvoTo._1000baseT1.Api.RequestMessages.CANCommunicationControl
{
    /// <summary>
    /// Configures a CAN channel; the device answers with the same ID. Payload: byte 0 the
    /// channel, 1 the protocol, 2 flags (bit 0 save into EEPROM, bit 1 auto start, bit 2 silent
    /// mode), 3 the arbitration sample point, 4-5 the arbitration rate in kbit/s, 6 the
    /// arbitration SJW, 7 the data sample point, 8-9 the data rate in kbit/s, 10 the data SJW.
    /// </summary>
    public class CanChannelConfigurationRequestMessage() : CanChannelRequestMessage(MessageID.CANConfigureChannel)
    {
        public CanProtocolType Protocol { get; set; }
        public bool Save { get; set; }
        public bool AutoStart { get; set; }
        public bool SilentMode { get; set; }
        public SamplePoint ArbitrationSamplePoint { get; set; }
        public CanArbitrationBaudRate ArbitrationBaudRate { get; set; }
        public byte ArbitrationSJW { get; set; }
        public SamplePoint DataSamplePoint { get; set; }
        public CanDataBaudRate DataBaudRate { get; set; }
        public byte DataSJW { get; set; }

        protected override byte[] GetPayload() => base.GetPayload()
            .Append((byte)Protocol)
            .Append((byte)((Save ? 1 : 0) | (AutoStart ? 2 : 0) | (SilentMode ? 4 : 0)))
            .Append((byte)ArbitrationSamplePoint)
            .Concat(BitConverter.GetBytes((ushort)((int)ArbitrationBaudRate / 1000)))
            .Append(ArbitrationSJW)
            .Append((byte)DataSamplePoint)
            .Concat(BitConverter.GetBytes((ushort)((int)DataBaudRate / 1000)))
            .Append(DataSJW)
            .ToArray();
    }

    /// <summary>
    /// Sets what the device echoes to the PC; the device answers with the same ID. Payload:
    /// byte 0 flags (bit 0 transmitted frames, bit 1 received frames).
    /// </summary>
    public class CanEchoConfigurationRequestMessage() : RequestMessage(MessageID.CANConfigureEcho)
    {
        public bool TXEcho { get; set; }
        public bool RXEcho { get; set; }

        protected override byte[] GetPayload() => new[] { (byte)((TXEcho ? 1 : 0) | (RXEcho ? 2 : 0)) };
    }

    /// <summary>
    /// Transmits a frame on a running channel; the device answers with the same ID, or with the
    /// general error CANChannelNotRunning. Payload: byte 0 the channel, 1 flags (bit 0 RTR, bit 1
    /// BRS, bit 2 FDF, bit 3 extended ID), 2-5 the CAN ID, then the data.
    /// </summary>
    public class CanSendMessageRequestMessage() : CanChannelRequestMessage(MessageID.CANSendMessage)
    {
        public bool FDF { get; set; }
        public bool BRS { get; set; }
        public bool RTR { get; set; }
        public bool ExtendedIDUsed { get; set; }
        public uint CanID { get; set; }
        public List<byte> FrameData { get; set; } = new List<byte>();

        protected override byte[] GetPayload() => base.GetPayload()
            .Append((byte)((RTR ? 1 : 0) | (BRS ? 2 : 0) | (FDF ? 4 : 0) | (ExtendedIDUsed ? 8 : 0)))
            .Concat(BitConverter.GetBytes(CanID))
            .Concat(FrameData)
            .ToArray();
    }
}
