using TorvoTo._1000baseT1.Api.Misc;

namespace TorvoTo._1000baseT1.Api.ResponseMessages.DeviceConfiguration
{
    /// <summary>
    /// The configuration in force. Payload: byte 0 speed, 1 master/slave, 2 auto-negotiation, 3
    /// packet generator, 4 legacy mode, 5 user switch.
    /// </summary>
    public class ReadDeviceConfigurationResponseMessage(byte[] data) : ResponseMessage(MessageID.ConfigureDevice, data)
    {
        public SpeedSelection SpeedSelection => (SpeedSelection)Data[0];
        public MasterSlaveSelection MasterSlaveSelection => (MasterSlaveSelection)Data[1];
        public DeviceConfigurationStatus AutoNegotiation => (DeviceConfigurationStatus)Data[2];
        public DeviceConfigurationStatus PacketGenerator => (DeviceConfigurationStatus)Data[3];
        public DeviceConfigurationStatus LegacyMode => (DeviceConfigurationStatus)Data[4];
        public UserSwitch UserSwitch => (UserSwitch)Data[5];
    }
}
