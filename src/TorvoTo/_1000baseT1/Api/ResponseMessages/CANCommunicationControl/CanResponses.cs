using Driver;
using TorvoTo._1000baseT1.Api.Misc;

namespace TorvoTo._1000baseT1.Api.ResponseMessages.CANCommunicationControl
{
    /// <summary>
    /// Payload: byte 0 the channel, 1 the protocol, 2 flags (bit 0 auto start, bit 1 silent mode,
    /// bit 2 RX echo, bit 3 TX echo), 3 the arbitration sample point, 4-5 the arbitration rate in
    /// kbit/s, 6 the arbitration SJW, 7 the data sample point, 8-9 the data rate in kbit/s, 10 the
    /// data SJW.
    /// </summary>
    public class CanReadConfigurationResponseMessage(byte[] data) : ResponseMessage(MessageID.CanReadCanChannelConfiguration, data)
    {
        public CanProtocolType Protocol => (CanProtocolType)Data[1];
        public bool AutoStart => Data[2].GetBit(0);
        public bool SilentMode => Data[2].GetBit(1);
        public bool RXEcho => Data[2].GetBit(2);
        public bool TXEcho => Data[2].GetBit(3);
        public SamplePoint ArbitrationSamplePoint => (SamplePoint)Data[3];
        public CanArbitrationBaudRate ArbitrationBaudRate => (CanArbitrationBaudRate)(BitConverter.ToUInt16(Data, 4) * 1000);
        public byte ArbitrationSJW => Data[6];
        public SamplePoint DataSamplePoint => (SamplePoint)Data[7];
        public CanDataBaudRate DataBaudRate => (CanDataBaudRate)(BitConverter.ToUInt16(Data, 8) * 1000);
        public byte DataSJW => Data[10];
    }

    /// <summary>
    /// A frame on the device's CAN channel: received, or transmitted and echoed. The ID of the
    /// message says whether the CAN ID is standard or extended. Payload: byte 0 the channel, 1
    /// flags (bit 0 RTR, bit 1 BRS, bit 2 ESI, bit 3 FDF, bit 4 transmitted), then the CAN ID
    /// (2 bytes standard, 4 bytes extended), then the data.
    /// </summary>
    public class CanReceivedMessageResponseMessage(MessageID id, byte[] data) : ResponseMessage(id, data)
    {
        public DateTime Timestamp { get; } = DateTime.Now;
        public bool RTR => Data[1].GetBit(0);
        public bool BRS => Data[1].GetBit(1);
        public bool ESI => Data[1].GetBit(2);
        public bool FDF => Data[1].GetBit(3);
        public bool Transmitted => Data[1].GetBit(4);
        public bool ExtendedIDUsed => ID == MessageID.CANReceivedMessageExtended;
        public uint CanID => ExtendedIDUsed ? BitConverter.ToUInt32(Data, 2) : BitConverter.ToUInt16(Data, 2);
        public byte[] FrameData => Data.Skip(ExtendedIDUsed ? 6 : 4).ToArray();
    }

    /// <summary>
    /// An error frame on the device's CAN channel. Payload: byte 0 the channel, byte 1 the error.
    /// </summary>
    public class CanErrorFrameResponseMessage(byte[] data) : ResponseMessage(MessageID.CANErrorFrame, data)
    {
        public DateTime Timestamp { get; } = DateTime.Now;
        public CANErrorType ErrorType => (CANErrorType)Data[1];
    }
}
