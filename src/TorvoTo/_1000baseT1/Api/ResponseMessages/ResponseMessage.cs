/*
 * Turns a received ID and payload into a message object. Create picks the subclass that reads that
 * ID's payload and passes the payload on. For any ID it does not list, it falls back to a plain
 * ResponseMessage holding the raw bytes. Standard and extended received CAN frames share one
 * subclass, which is given the ID to tell them apart. OperationalStatus is read as a signal
 * quality indicator.
 */
using TorvoTo._1000baseT1.Api.ResponseMessages.CANCommunicationControl;
using TorvoTo._1000baseT1.Api.ResponseMessages.DeviceConfiguration;
using TorvoTo._1000baseT1.Api.ResponseMessages.DeviceDiagnostic;
using TorvoTo._1000baseT1.Api.ResponseMessages.Miscellaneous;
using TorvoTo._1000baseT1.Api.ResponseMessages.ProductInformation;

namespace TorvoTo._1000baseT1.Api.ResponseMessages
{
    /// <summary>
    /// A message from the device: its ID and payload. Multi-byte numbers in payloads are
    /// little-endian.
    /// </summary>
    public class ResponseMessage
    {
        /// <summary>
        /// Subclasses either fix this to their own ID, as GeneralErrorResponseMessage does, or pass
        /// on the one they are given.
        /// </summary>
        public MessageID ID { get; }
        /// <summary>
        /// The array passed in is kept as it is, not copied, so a caller that changes it afterwards
        /// also changes the message.
        /// </summary>
        public byte[] Data { get; }

        public ResponseMessage(MessageID id, byte[] data)
        {
            ID = id;
            Data = data;
        }

        /// <summary>
        /// The class that reads the payload of this ID, or a plain ResponseMessage when none does.
        /// </summary>
        public static ResponseMessage Create(MessageID id, byte[] data) => id switch
        {
            MessageID.ReadSerialNumber => new ReadSerialNumberResponseMessage(data),
            MessageID.ReadHardwareInfo => new ReadHardwareInfoResponseMessage(data),
            MessageID.ReadSoftwareInfo => new ReadSoftwareInfoResponseMessage(data),
            MessageID.ReadStatus => new ReadStatusResponseMessage(data),
            MessageID.OperationalStatus => new ReadSignalQualityIndicatorResponseMessage(data),
            MessageID.CableQualityIndicator => new ReadCableQualityIndicatorResponseMessage(data),
            MessageID.T1CDTCompletion => new DoCableTestT1ResponseMessage(data),
            MessageID.T1000CDTCompletion => new DoCableTestT1000ResponseMessage(data),
            MessageID.ReadT1Register => new ReadT1RegisterResponseMessage(data),
            MessageID.ReadT1000Register => new ReadT1000RegisterResponseMessage(data),
            MessageID.ConfigureDevice => new ReadDeviceConfigurationResponseMessage(data),
            MessageID.CanReadCanChannelConfiguration => new CanReadConfigurationResponseMessage(data),
            MessageID.CANReceivedMessageStandard or MessageID.CANReceivedMessageExtended => new CanReceivedMessageResponseMessage(id, data),
            MessageID.CANErrorFrame => new CanErrorFrameResponseMessage(data),
            MessageID.GeneralError => new GeneralErrorResponseMessage(data),
            _ => new ResponseMessage(id, data)
        };
    }
}
