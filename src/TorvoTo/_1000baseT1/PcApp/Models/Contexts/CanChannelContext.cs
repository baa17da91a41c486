/*
 * Keeps the settings of one CAN channel as bindable properties, turns them into request messages,
 * and reloads them from a configuration response. Each setter hands the new value to ModelBase's
 * OnPropertyChanged helper, so the UI and ApplyResponse go through the same path. The Create
 * methods copy the current values into new request objects at call time, so later edits do not
 * change a request that was already built. The channel ID is fixed at construction and goes into
 * the configuration request but not the echo request.
 */
using TorvoTo._1000baseT1.Api.Misc;
using TorvoTo._1000baseT1.Api.RequestMessages.CANCommunicationControl;
using TorvoTo._1000baseT1.Api.ResponseMessages;
using TorvoTo._1000baseT1.Api.ResponseMessages.CANCommunicationControl;
using TorvoTo._1000baseT1.Api.Utils;
using TorvoTo._1000baseT1.PcApp.Misc;

namespace TorvoTo._1000baseT1.PcApp.Models.Contexts {
    public class CanChannelContext : ModelBase, IResponseApplicable {
        public CanChannelID ChannelID { get; }
        private bool _channelRunning = false;
        /// <summary>
        /// Neither request nor ApplyResponse touches ChannelRunning, so it changes only when it is
        /// set directly.
        /// </summary>
        public bool ChannelRunning { get => _channelRunning; set => OnPropertyChanged(ref _channelRunning, value); }
        private CanProtocolType _protocol;
        public CanProtocolType Protocol {
            get => _protocol;
            set {
                OnPropertyChanged(ref _protocol, value);
                // ISOCANFDMODE is computed from Protocol and has no field of its own, so it is
                // announced here or bindings on it would keep the old value.
                InvokePropertyChanged(nameof(ISOCANFDMODE));
            }
        }

        private bool _autoStart = false;
        public bool AutoStart { get => _autoStart; set => OnPropertyChanged(ref _autoStart, value); }

        private bool _silentMode = false;
        public bool SilentMode { get => _silentMode; set => OnPropertyChanged(ref _silentMode, value); }

        /// <summary>
        /// The enum settings start from EnumUtils' default for their type until the user or a
        /// response sets them.
        /// </summary>
        private SamplePoint _arbitrationSamplePoint = EnumUtils.GetDefaultValue<SamplePoint>();
        public SamplePoint ArbitrationSamplePoint { get => _arbitrationSamplePoint; set => OnPropertyChanged(ref _arbitrationSamplePoint, value); }

        private CanArbitrationBaudRate _arbitrationBaudRate = EnumUtils.GetDefaultValue<CanArbitrationBaudRate>();
        public CanArbitrationBaudRate ArbitrationBaudRate { get => _arbitrationBaudRate; set => OnPropertyChanged(ref _arbitrationBaudRate, value); }

        /// <summary>
        /// Both SJW values start at 0 until a response or the user supplies one.
        /// </summary>
        private byte _arbitrationSJW = 0;
        public byte ArbitrationSJW { get => _arbitrationSJW; set => OnPropertyChanged(ref _arbitrationSJW, value); }

        private SamplePoint _dataSamplePoint = EnumUtils.GetDefaultValue<SamplePoint>();
        public SamplePoint DataSamplePoint { get => _dataSamplePoint; set => OnPropertyChanged(ref _dataSamplePoint, value); }

        private CanDataBaudRate _dataBaudRate = EnumUtils.GetDefaultValue<CanDataBaudRate>();
        public CanDataBaudRate DataBaudRate { get => _dataBaudRate; set => OnPropertyChanged(ref _dataBaudRate, value); }

        private byte _dataSJW = 0;
        public byte DataSJW { get => _dataSJW; set => OnPropertyChanged(ref _dataSJW, value); }

        private bool _rxEcho = false;
        public bool RXEcho { get => _rxEcho; set => OnPropertyChanged(ref _rxEcho, value); }

        private bool _txEcho = false;
        public bool TXEcho { get => _txEcho; set => OnPropertyChanged(ref _txEcho, value); }

        /// <summary>
        /// True only for ISOCANFD, so any other protocol value gives false.
        /// </summary>
        public bool ISOCANFDMODE => Protocol == CanProtocolType.ISOCANFD;

        public CanChannelContext(CanChannelID channelID) {
            ChannelID = channelID;
        }

        /// <summary>
        /// The save flag is passed through as given. Every other field comes from the current
        /// properties, and the channel comes from the constructor.
        /// </summary>
        public CanChannelConfigurationRequestMessage CreateCanChannelConfigurationRequest(bool save)
            => new CanChannelConfigurationRequestMessage() {
                CanChannelID = ChannelID,
                Protocol = Protocol,
                Save = save,
                AutoStart = AutoStart,
                SilentMode = SilentMode,
                ArbitrationSamplePoint = ArbitrationSamplePoint,
                ArbitrationBaudRate = ArbitrationBaudRate,
                ArbitrationSJW = ArbitrationSJW,
                DataSamplePoint = DataSamplePoint,
                DataBaudRate = DataBaudRate,
                DataSJW = DataSJW
            };

        /// <summary>
        /// Only the two echo flags are sent, and no channel ID is attached.
        /// </summary>
        public CanEchoConfigurationRequestMessage CreateCanEchoConfigurationRequest()
            => new CanEchoConfigurationRequestMessage() {
                TXEcho = TXEcho,
                RXEcho = RXEcho
            };

        /// <summary>
        /// Any response that is not a CAN read-configuration response is ignored and leaves all
        /// properties unchanged. ChannelRunning is not updated here. Each assignment raises its own
        /// change notification, and setting Protocol also refreshes ISOCANFDMODE.
        /// </summary>
        public void ApplyResponse(ResponseMessage response) {
            if(response is not CanReadConfigurationResponseMessage canReadConfigurationResponse) return;

            Protocol = canReadConfigurationResponse.Protocol;
            AutoStart = canReadConfigurationResponse.AutoStart;
            SilentMode = canReadConfigurationResponse.SilentMode;
            ArbitrationSamplePoint = canReadConfigurationResponse.ArbitrationSamplePoint;
            ArbitrationBaudRate = canReadConfigurationResponse.ArbitrationBaudRate;
            ArbitrationSJW = canReadConfigurationResponse.ArbitrationSJW;
            DataSamplePoint = canReadConfigurationResponse.DataSamplePoint;
            DataBaudRate = canReadConfigurationResponse.DataBaudRate;
            DataSJW = canReadConfigurationResponse.DataSJW;
            RXEcho = canReadConfigurationResponse.RXEcho;
            TXEcho = canReadConfigurationResponse.TXEcho;
        }
    }
}
