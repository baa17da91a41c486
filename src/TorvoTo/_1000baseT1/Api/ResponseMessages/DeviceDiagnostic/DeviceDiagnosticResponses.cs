using Driver;
using TorvoTo._1000baseT1.Api.Misc;

namespace TorvoTo._1000baseT1.Api.ResponseMessages.DeviceDiagnostic
{
    /// <summary>
    /// Payload: byte 0 the T1 port (bit 0 100 Mb/s link up, 1 1000 Mb/s link up, 2
    /// auto-negotiation enabled, 3 auto-negotiation done, 4 inversed polarity, 5 master, 6 packet
    /// generator enabled, 7 legacy mode), byte 1 the T port (bit 0 100 Mb/s link up, 1 1000 Mb/s
    /// link up, 2 master).
    /// </summary>
    public class ReadStatusResponseMessage(byte[] data) : ResponseMessage(MessageID.ReadStatus, data)
    {
        public bool T1_100LinkUp => Data[0].GetBit(0);
        public bool T1_1000LinkUp => Data[0].GetBit(1);
        public bool T1AutoNegotiationEnabled => Data[0].GetBit(2);
        public bool T1AutoNegotiationDone => Data[0].GetBit(3);
        public bool T1InversedPolarity => Data[0].GetBit(4);
        public bool T1IsMaster => Data[0].GetBit(5);
        public bool T1PacketGeneratorEnabled => Data[0].GetBit(6);
        public bool T1LegacyMode => Data[0].GetBit(7);
        public bool TX100LinkUp => Data[1].GetBit(0);
        public bool TLinkUp => Data[1].GetBit(1);
        public bool TIsMaster => Data[1].GetBit(2);
    }

    /// <summary>
    /// Payload: byte 0 the T1 signal quality, 0 to 16.
    /// </summary>
    public class ReadSignalQualityIndicatorResponseMessage(byte[] data) : ResponseMessage(MessageID.OperationalStatus, data)
    {
        public byte SignalQuality => Data[0];
    }

    /// <summary>
    /// Payload: byte 0 the insertion loss, byte 1 the return loss, each in dB as a signed byte;
    /// -1 is a failed measurement.
    /// </summary>
    public class ReadCableQualityIndicatorResponseMessage(byte[] data) : ResponseMessage(MessageID.CableQualityIndicator, data)
    {
        public sbyte InsertionLoss => (sbyte)Data[0];
        public sbyte ReturnLoss => (sbyte)Data[1];
    }

    /// <summary>
    /// Sent by the device when a T1 cable test ends. Payload: byte 0 the result, bytes 1-4 the
    /// distance to the fault in metres.
    /// </summary>
    public class DoCableTestT1ResponseMessage(byte[] data) : ResponseMessage(MessageID.T1CDTCompletion, data)
    {
        public CableTestResult T1CableTestResult => (CableTestResult)Data[0];
        public uint DistanceToFault => BitConverter.ToUInt32(Data, 1);
    }

    /// <summary>
    /// Sent by the device when a T1000 cable test ends. Payload: bytes 0-3 the results of pairs A
    /// to D.
    /// </summary>
    public class DoCableTestT1000ResponseMessage(byte[] data) : ResponseMessage(MessageID.T1000CDTCompletion, data)
    {
        public CableTestResult CableTestResultPairA => (CableTestResult)Data[0];
        public CableTestResult CableTestResultPairB => (CableTestResult)Data[1];
        public CableTestResult CableTestResultPairC => (CableTestResult)Data[2];
        public CableTestResult CableTestResultPairD => (CableTestResult)Data[3];
    }

    /// <summary>
    /// Payload: bytes 0-1 the value of the T1 register that was asked for.
    /// </summary>
    public class ReadT1RegisterResponseMessage(byte[] data) : ResponseMessage(MessageID.ReadT1Register, data)
    {
        public ushort Value => BitConverter.ToUInt16(Data, 0);
    }

    /// <summary>
    /// Payload: bytes 0-1 the value of the T1000 register that was asked for.
    /// </summary>
    public class ReadT1000RegisterResponseMessage(byte[] data) : ResponseMessage(MessageID.ReadT1000Register, data)
    {
        public ushort Value => BitConverter.ToUInt16(Data, 0);
    }
}
