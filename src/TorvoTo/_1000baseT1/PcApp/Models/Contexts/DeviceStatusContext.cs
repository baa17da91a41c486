/*
 * Collects product information and link status responses into display properties. ApplyResponse
 * picks a case by the runtime type of the response. The serial and hardware numbers are copied,
 * the software version is formatted as "Major.Minor", and a status response fills every T1 and
 * T1000 link field at once. The nullable flags stay null until a status response arrives, which
 * keeps "not yet read" apart from false. Other response types are ignored.
 */
using TorvoTo._1000baseT1.Api.Misc;
using TorvoTo._1000baseT1.Api.ResponseMessages;
using TorvoTo._1000baseT1.Api.ResponseMessages.DeviceDiagnostic;
using TorvoTo._1000baseT1.Api.ResponseMessages.ProductInformation;
using TorvoTo._1000baseT1.PcApp.Misc;

namespace TorvoTo._1000baseT1.PcApp.Models.Contexts {
    public class DeviceStatusContext : ModelBase, IResponseApplicable {
        /// <summary>
        /// The identity strings stay null until their own response arrives, and each is set
        /// independently of the others.
        /// </summary>
        private string _serialNumber;
        public string SerialNumber { get => _serialNumber; set => OnPropertyChanged(ref _serialNumber, value); }

        private string _hardwareNumber;
        public string HardwareNumber { get => _hardwareNumber; set => OnPropertyChanged(ref _hardwareNumber, value); }

        private string _softwareNumber;
        public string SoftwareNumber { get => _softwareNumber; set => OnPropertyChanged(ref _softwareNumber, value); }

        private string _t1LinkSpeed;
        public string T1LinkSpeed { get => _t1LinkSpeed; set => OnPropertyChanged(ref _t1LinkSpeed, value); }

        /// <summary>
        /// Null until the first status response. After that, every status response overwrites it.
        /// </summary>
        private bool? _t1LinkUp;
        public bool? T1LinkUp { get => _t1LinkUp; set => OnPropertyChanged(ref _t1LinkUp, value); }

        private bool? _t1AutoNegotiationEnabled;
        public bool? T1AutoNegotiationEnabled { get => _t1AutoNegotiationEnabled; set => OnPropertyChanged(ref _t1AutoNegotiationEnabled, value); }

        private bool? _t1AutoNegotiationDone;
        public bool? T1AutoNegotiationDone { get => _t1AutoNegotiationDone; set => OnPropertyChanged(ref _t1AutoNegotiationDone, value); }

        private bool? _t1InversedPolarity;
        public bool? T1InversedPolarity { get => _t1InversedPolarity; set => OnPropertyChanged(ref _t1InversedPolarity, value); }

        private bool? _t1IsMaster;
        public bool? T1IsMaster { get => _t1IsMaster; set => OnPropertyChanged(ref _t1IsMaster, value); }

        private bool? _t1PacketGeneratorEnabled;
        public bool? T1PacketGeneratorEnabled { get => _t1PacketGeneratorEnabled; set => OnPropertyChanged(ref _t1PacketGeneratorEnabled, value); }

        private bool? _t1LegacyMode;
        public bool? T1LegacyMode { get => _t1LegacyMode; set => OnPropertyChanged(ref _t1LegacyMode, value); }

        /// <summary>
        /// This field shares the speed text format used for T1LinkSpeed.
        /// </summary>
        private string _t1000LinkSpeed;
        public string T1000LinkSpeed { get => _t1000LinkSpeed; set => OnPropertyChanged(ref _t1000LinkSpeed, value); }

        private bool? _t1000LinkUp;
        public bool? T1000LinkUp { get => _t1000LinkUp; set => OnPropertyChanged(ref _t1000LinkUp, value); }

        private bool? _t1000IsMaster;
        public bool? T1000IsMaster { get => _t1000IsMaster; set => OnPropertyChanged(ref _t1000IsMaster, value); }

        public void ApplyResponse(ResponseMessage response) {
            switch(response) {
                case ReadSerialNumberResponseMessage serialNumberResponse:
                    SerialNumber = serialNumberResponse.SerialNumber;
                    break;
                case ReadHardwareInfoResponseMessage hardwareNumberResponse:
                    HardwareNumber = hardwareNumberResponse.HardwareNumber;
                    break;
                case ReadSoftwareInfoResponseMessage softwareNumberResponse:
                    // For example, Major 2 and Minor 5 give "2.5".
                    SoftwareNumber = $"{softwareNumberResponse.Major}.{softwareNumberResponse.Minor}";
                    break;
                case ReadStatusResponseMessage readStatusResponseMessage:
                    // The 1000 flag wins if both are set, and the text is empty if neither is. For
                    // example, T1_1000LinkUp false with T1_100LinkUp true gives "100 Mb/s".
                    T1LinkSpeed = readStatusResponseMessage.T1_1000LinkUp ? "1000 Mb/s" : (readStatusResponseMessage.T1_100LinkUp ? "100 Mb/s" : string.Empty);
                    // The link counts as up if either speed reports up, which matches the speed
                    // text being non-empty.
                    T1LinkUp = readStatusResponseMessage.T1_1000LinkUp || readStatusResponseMessage.T1_100LinkUp;
                    T1AutoNegotiationEnabled = readStatusResponseMessage.T1AutoNegotiationEnabled;
                    T1AutoNegotiationDone = readStatusResponseMessage.T1AutoNegotiationDone;
                    T1InversedPolarity = readStatusResponseMessage.T1InversedPolarity;
                    T1IsMaster = readStatusResponseMessage.T1IsMaster;
                    T1PacketGeneratorEnabled = readStatusResponseMessage.T1PacketGeneratorEnabled;
                    T1LegacyMode = readStatusResponseMessage.T1LegacyMode;

                    // Uses the same precedence with TLinkUp and TX100LinkUp. For example, both set
                    // gives "1000 Mb/s", and neither gives an empty string.
                    T1000LinkSpeed = readStatusResponseMessage.TLinkUp ? "1000 Mb/s" : (readStatusResponseMessage.TX100LinkUp ? "100 Mb/s" : string.Empty);
                    // True when either flag is set, so it is false exactly when T1000LinkSpeed is
                    // empty.
                    T1000LinkUp = readStatusResponseMessage.TLinkUp || readStatusResponseMessage.TX100LinkUp;
                    // The T1000 side reports only speed, link state and master role, so its other
                    // flags have no counterpart here.
                    T1000IsMaster = readStatusResponseMessage.TIsMaster;
                    break;
            }
        }
    }
}
