namespace TorvoTo._1000baseT1.Api.ResponseMessages.ProductInformation
{
    /// <summary>
    /// Payload: bytes 0-3 the serial number.
    /// </summary>
    public class ReadSerialNumberResponseMessage(byte[] data) : ResponseMessage(MessageID.ReadSerialNumber, data)
    {
        /// <summary>
        /// Eight hex digits; FFFFFFFF on a device whose serial number is not programmed.
        /// </summary>
        public string SerialNumber => BitConverter.ToUInt32(Data, 0).ToString("X8");
    }

    /// <summary>
    /// Payload: the hardware version registers.
    /// </summary>
    public class ReadHardwareInfoResponseMessage(byte[] data) : ResponseMessage(MessageID.ReadHardwareInfo, data)
    {
        /// <summary>
        /// The registers in hex, e.g. "0203".
        /// </summary>
        public string HardwareNumber => Convert.ToHexString(Data);
    }

    /// <summary>
    /// Payload: byte 0 the major, byte 1 the minor version.
    /// </summary>
    public class ReadSoftwareInfoResponseMessage(byte[] data) : ResponseMessage(MessageID.ReadSoftwareInfo, data)
    {
        public byte Major => Data[0];
        public byte Minor => Data[1];
    }
}
