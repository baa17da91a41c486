using TorvoTo._1000baseT1.Api.Misc;

namespace TorvoTo._1000baseT1.Api.RequestMessages.DeviceConfiguration
{
    /// <summary>
    /// No payload; answered under ConfigureDevice with the configuration in force.
    /// </summary>
    public class ReadDeviceConfigurationRequestMessage() : RequestMessage(MessageID.ConfigureDevice);

    /// <summary>
    /// Saves the configuration override into the device's EEPROM. No payload.
    /// </summary>
    public class SaveDeviceConfigurationRequestMessage() : RequestMessage(MessageID.SaveDeviceConfiguration);

    /// <summary>
    /// Overrides the device's own configuration; None in a field releases that field's override.
    /// The device confirms with a ConfigurationOverride message. Payload: byte 0 speed, 1
    /// master/slave, 2 auto-negotiation, 3 packet generator, 4 legacy mode, 5 user switch.
    /// </summary>
    public class WriteDeviceConfigurationRequestMessage() : RequestMessage(MessageID.WriteDeviceConfiguration)
    {
        public SpeedSelection SpeedSelection { get; set; }
        public MasterSlaveSelection MasterSlaveSelection { get; set; }
        public DeviceConfigurationStatus AutoNegotiation { get; set; }
        public DeviceConfigurationStatus PacketGenerator { get; set; }
        public DeviceConfigurationStatus LegacyMode { get; set; }
        public UserSwitch UserSwitch { get; set; }

        protected override byte[] GetPayload() => new[]
        {
            (byte)SpeedSelection, (byte)MasterSlaveSelection, (byte)AutoNegotiation,
            (byte)PacketGenerator, (byte)LegacyMode, (byte)UserSwitch
        };
    }
}
