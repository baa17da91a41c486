using TorvoTo._1000baseT1.Api.Connection.Ports;
using TorvoTo._1000baseT1.Api.Misc;

namespace TorvoTo._1000baseT1.Api.RequestMessages
{
    /// <summary>
    /// A request to the device: its ID, then the payload that GetPayload builds. Multi-byte
    /// numbers in payloads are little-endian.
    /// </summary>
    public abstract class RequestMessage
    {
        public MessageID ID { get; }

        protected RequestMessage(MessageID id)
        {
            ID = id;
        }

        protected virtual byte[] GetPayload() => Array.Empty<byte>();

        public void SendTo(IPort port)
        {
            port.SendCommand((Driver.MessageID)ID, GetPayload());
        }
    }

    /// <summary>
    /// No payload; answered with the 4-byte serial number.
    /// </summary>
    public class ReadSerialNumberRequestMessage() : RequestMessage(MessageID.ReadSerialNumber);

    /// <summary>
    /// No payload; answered with the hardware version registers.
    /// </summary>
    public class ReadHardwareInfoRequestMessage() : RequestMessage(MessageID.ReadHardwareInfo);

    /// <summary>
    /// No payload; answered with the software version.
    /// </summary>
    public class ReadSoftwareInfoRequestMessage() : RequestMessage(MessageID.ReadSoftwareInfo);

    /// <summary>
    /// No payload; answered with the link status of both ports.
    /// </summary>
    public class ReadStatusRequestMessage() : RequestMessage(MessageID.ReadStatus);

    /// <summary>
    /// No payload; answered with the T1 signal quality indicator.
    /// </summary>
    public class ReadSignalQualityIndicatorRequestMessage() : RequestMessage(MessageID.OperationalStatus);

    /// <summary>
    /// No payload; answered with the T1 cable's insertion and return loss.
    /// </summary>
    public class ReadCableQualityIndicatorRequestMessage() : RequestMessage(MessageID.CableQualityIndicator);

    /// <summary>
    /// No payload; acknowledged at once, the result follows in a T1CDTCompletion message.
    /// </summary>
    public class DoCableTestT1RequestMessage() : RequestMessage(MessageID.DoCableTestT1);

    /// <summary>
    /// No payload; acknowledged at once, the result follows in a T1000CDTCompletion message.
    /// </summary>
    public class DoCableTestT1000RequestMessage() : RequestMessage(MessageID.DoCableTestT1000);

    /// <summary>
    /// A request about one CAN channel. Payload: byte 0 the channel.
    /// </summary>
    public abstract class CanChannelRequestMessage(MessageID id) : RequestMessage(id)
    {
        public CanChannelID CanChannelID { get; set; }

        protected override byte[] GetPayload() => new[] { (byte)CanChannelID };
    }

    /// <summary>
    /// Starts the channel; the device answers with the same ID, or with the general error
    /// CANChannelAlreadyRunning.
    /// </summary>
    public class CanStartChannelRequestMessage() : CanChannelRequestMessage(MessageID.CANStartChannel);

    public class CanStopChannelRequestMessage() : CanChannelRequestMessage(MessageID.CANStopChannel);

    /// <summary>
    /// Saves the channel configuration into the device's EEPROM.
    /// </summary>
    public class CanSaveConfigurationRequestMessage() : CanChannelRequestMessage(MessageID.CANSaveConfig);

    /// <summary>
    /// Loads the channel configuration from the device's EEPROM.
    /// </summary>
    public class CanLoadConfigurationRequestMessage() : CanChannelRequestMessage(MessageID.CANLoadConfig);

    public class CanDefaultConfigurationRequestMessage() : CanChannelRequestMessage(MessageID.CANRestoreDefault);

    /// <summary>
    /// Answered with the channel configuration (CanReadConfigurationResponseMessage).
    /// </summary>
    public class CanReadConfigurationRequestMessage() : CanChannelRequestMessage(MessageID.CanReadCanChannelConfiguration);
}
