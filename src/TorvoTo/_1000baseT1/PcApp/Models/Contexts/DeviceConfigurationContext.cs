/*
 * Holds the device's link configuration and test modes as bindable properties and builds the
 * matching requests. The write request carries six settings, and TestMode100 and TestMode1000 each
 * go only into their own test-mode request. ApplyResponse refreshes the same six settings from a
 * read-configuration response. It leaves the test modes as the user last set them and ignores
 * every other response type.
 */
using TorvoTo._1000baseT1.Api.Misc;
using TorvoTo._1000baseT1.Api.RequestMessages.DeviceConfiguration;
using TorvoTo._1000baseT1.Api.RequestMessages.DeviceDiagnostic;
using TorvoTo._1000baseT1.Api.ResponseMessages;
using TorvoTo._1000baseT1.Api.ResponseMessages.DeviceConfiguration;
using TorvoTo._1000baseT1.PcApp.Misc;

namespace TorvoTo._1000baseT1.PcApp.Models.Contexts {
    public class DeviceConfigurationContext : ModelBase, IResponseApplicable {
        private SpeedSelection _speedSelection;
        public SpeedSelection SpeedSelection { get => _speedSelection; set => OnPropertyChanged(ref _speedSelection, value); }

        private MasterSlaveSelection _masterSlaveSelection;
        public MasterSlaveSelection MasterSlaveSelection { get => _masterSlaveSelection; set => OnPropertyChanged(ref _masterSlaveSelection, value); }

        private DeviceConfigurationStatus _autoNegotiation;
        public DeviceConfigurationStatus AutoNegotiation { get => _autoNegotiation; set => OnPropertyChanged(ref _autoNegotiation, value); }

        private DeviceConfigurationStatus _legacyMode;
        public DeviceConfigurationStatus LegacyMode { get => _legacyMode; set => OnPropertyChanged(ref _legacyMode, value); }

        private DeviceConfigurationStatus _packetGenerator;
        public DeviceConfigurationStatus PacketGenerator { get => _packetGenerator; set => OnPropertyChanged(ref _packetGenerator, value); }

        private UserSwitch _userSwitch;
        public UserSwitch UserSwitch { get => _userSwitch; set => OnPropertyChanged(ref _userSwitch, value); }

        /// <summary>
        /// The test modes are not in the write request or the read response, so only the user
        /// changes them.
        /// </summary>
        private TestMode100 _testMode100;
        public TestMode100 TestMode100 { get => _testMode100; set => OnPropertyChanged(ref _testMode100, value); }

        private TestMode1000 _testMode1000;
        public TestMode1000 TestMode1000 { get => _testMode1000; set => OnPropertyChanged(ref _testMode1000, value); }


        /// <summary>
        /// The values are copied when the method is called. LegacyMode and PacketGenerator are
        /// written in a different order than they are declared, which does not matter for object
        /// initializers.
        /// </summary>
        public WriteDeviceConfigurationRequestMessage CreateWriteConfigurationRequest()
            => new WriteDeviceConfigurationRequestMessage() {
                SpeedSelection = SpeedSelection,
                MasterSlaveSelection = MasterSlaveSelection,
                AutoNegotiation = AutoNegotiation,
                PacketGenerator = PacketGenerator,
                LegacyMode = LegacyMode,
                UserSwitch = UserSwitch
            };

        /// <summary>
        /// Builds a separate request because the 100 test mode is not part of the general write.
        /// </summary>
        public T1_100TestModeRequestMessage CreateT1_100TestModeRequest()
            => new T1_100TestModeRequestMessage() {
                TestMode = TestMode100
            };

        /// <summary>
        /// Works the same way for the 1000 test mode, using TestMode1000.
        /// </summary>
        public T1_1000TestModeRequestMessage CreateT1_1000TestModeRequest()
            => new T1_1000TestModeRequestMessage() {
                TestMode = TestMode1000
            };

        /// <summary>
        /// Any response other than a read-configuration response returns at once with no property
        /// changed.
        /// </summary>
        public void ApplyResponse(ResponseMessage responseMessage) {
            if(responseMessage is not ReadDeviceConfigurationResponseMessage readDeviceConfigurationResponseMessage) return;

            SpeedSelection = readDeviceConfigurationResponseMessage.SpeedSelection;
            MasterSlaveSelection = readDeviceConfigurationResponseMessage.MasterSlaveSelection;
            AutoNegotiation = readDeviceConfigurationResponseMessage.AutoNegotiation;
            LegacyMode = readDeviceConfigurationResponseMessage.LegacyMode;
            PacketGenerator = readDeviceConfigurationResponseMessage.PacketGenerator;
            UserSwitch = readDeviceConfigurationResponseMessage.UserSwitch;
        }
    }
}
