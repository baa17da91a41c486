using Driver;
using TorvoTo._1000baseT1.Api.ResponseMessages;
using TorvoTo.InterfaceDrivers.Kvaser;

namespace TorvoTo._1000baseT1.Api.Connection.Ports
{
    /// <summary>
    /// A Driver port that hands on each message from the device as a ResponseMessage.
    /// </summary>
    public interface IPort : Driver.IPort
    {
        event Action<ResponseMessage> ResponseMessageReceived;
    }

    /// <summary>
    /// The device's virtual COM port. A frame is 0x02, the message ID, the payload length (2
    /// bytes, little-endian), the payload, the checksum, 0x03.
    /// </summary>
    public class USB : RS232, IPort
    {
        public event Action<ResponseMessage>? ResponseMessageReceived;

        public USB(string portName) : base(portName)
        {
            IsLengthTwoBytes = true;
            ResponseReceived += (_, e) => ResponseMessageReceived?.Invoke(ResponseMessage.Create((MessageID)e.ID, e.Data));
        }
    }

    /// <summary>
    /// The device reached through a CAN adapter channel, in classic CAN frames: the data of a
    /// frame is the message ID, then up to 7 bytes of payload.
    /// </summary>
    public class CAN : Driver.CAN, IPort
    {
        public const uint PcToDeviceID = 0x123;
        public const uint DeviceToPcID = 0x321;

        public event Action<ResponseMessage>? ResponseMessageReceived;

        public CAN(KvaserCanInterface canInterface) : base(canInterface)
        {
            TxIdOverride = PcToDeviceID;
            RxIdOverride = DeviceToPcID;
            ResponseReceived += (_, e) => ResponseMessageReceived?.Invoke(ResponseMessage.Create((MessageID)e.ID, e.Data));
        }
    }
}
