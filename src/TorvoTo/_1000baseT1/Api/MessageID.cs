namespace TorvoTo._1000baseT1.Api
{
    /// <summary>
    /// The first byte of every message between the PC and the device. A reply carries the ID of
    /// its request; the device's own messages (configuration override, cable test completion,
    /// received CAN frames, error frames, general errors) carry their own. The values that
    /// Driver.MessageID also names (serial number, hardware, software, error) are the same.
    /// </summary>
    public enum MessageID : byte
    {
        ReadSerialNumber = 0x11,
        ReadHardwareInfo = 0x12,
        ReadSoftwareInfo = 0x13,

        ReadStatus = 0x20,
        /// <summary>
        /// The T1 signal quality indicator.
        /// </summary>
        OperationalStatus = 0x21,
        CableQualityIndicator = 0x22,

        /// <summary>
        /// Reads the device configuration.
        /// </summary>
        ConfigureDevice = 0x30,
        WriteDeviceConfiguration = 0x31,
        SaveDeviceConfiguration = 0x32,
        /// <summary>
        /// Sent by the device once a written configuration override is in force.
        /// </summary>
        ConfigurationOverride = 0x33,

        T1_100TestMode = 0x40,
        T1_1000TestMode = 0x41,

        DoCableTestT1 = 0x50,
        DoCableTestT1000 = 0x51,
        T1CDTCompletion = 0x52,
        T1000CDTCompletion = 0x53,

        ReadT1Register = 0x60,
        ReadT1000Register = 0x61,

        CANConfigureChannel = 0x70,
        CANConfigureEcho = 0x71,
        CanReadCanChannelConfiguration = 0x72,
        CANSaveConfig = 0x73,
        CANLoadConfig = 0x74,
        CANRestoreDefault = 0x75,
        CANStartChannel = 0x76,
        CANStopChannel = 0x77,
        CANSendMessage = 0x78,
        CANReceivedMessageStandard = 0x79,
        CANReceivedMessageExtended = 0x7A,
        CANErrorFrame = 0x7B,

        GeneralError = 0xFF
    }
}
