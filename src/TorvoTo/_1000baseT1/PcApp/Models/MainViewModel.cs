/*
 * View-model for the main window: it wires a Connector over USB and CAN to a set of context
 * objects, sends device requests and routes each response to the context that owns that data. When
 * the Connector reports a connection, the port's response event is hooked, initial read requests
 * go out and a two-second DispatcherTimer polls status. Every request passes through SendRequest,
 * which needs a connected port, and every response arrives in OnResponseMessageReceived, which
 * dispatches on the message ID. Log entries and received CAN frames are added through the
 * SynchronizationContext captured at construction, so the view model must be created on the UI
 * thread. Selected interface, connection, baud rate, polling flag and register choices are saved
 * to and restored from the application settings.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using TorvoTo._1000baseT1.Api;
using TorvoTo._1000baseT1.Api.Connection;
using TorvoTo._1000baseT1.Api.Connection.Ports;
using TorvoTo._1000baseT1.Api.Misc;
using TorvoTo._1000baseT1.Api.RequestMessages;
using TorvoTo._1000baseT1.Api.RequestMessages.DeviceConfiguration;
using TorvoTo._1000baseT1.Api.ResponseMessages;
using TorvoTo._1000baseT1.Api.ResponseMessages.CANCommunicationControl;
using TorvoTo._1000baseT1.Api.ResponseMessages.Miscellaneous;
using TorvoTo._1000baseT1.Api.Utils;
using TorvoTo._1000baseT1.PcApp.Misc;
using TorvoTo._1000baseT1.PcApp.Models.Contexts;
using TorvoTo._1000baseT1.PcApp.Properties;
using TorvoTo._1000baseT1.PcApp.Utils;

#pragma warning disable S3963 // "static" fields should be initialized inline

namespace TorvoTo._1000baseT1.PcApp.Models
{
    /// <summary>
    /// The main view's view-model.
    /// </summary>
    public class MainViewModel : ModelBase
    {
        //---------------------------------------------------------------------
        // Private constants
        //---------------------------------------------------------------------

        private static readonly TimeSpan cDeviceStatusUpdateInterval
            = TimeSpan.FromSeconds(2);

        //---------------------------------------------------------------------
        // Private variables
        //---------------------------------------------------------------------

        /// <summary>
        /// The port that is connected to the device.
        /// </summary>
        private IPort? _connectedPort;

        /// <summary>
        /// Whether the device status is to be refreshed at regular intervals.
        /// </summary>
        private bool _deviceStatusUpdateNeeded = true;

        /// <summary>
        /// The context used for UI updates.
        /// </summary>
        private readonly SynchronizationContext _uiContext;

        /// <summary>
        /// The device status update timer.
        /// </summary>
        private readonly DispatcherTimer _deviceStatusUpdateTimer
            = new DispatcherTimer();

        //---------------------------------------------------------------------
        // Public properties
        //---------------------------------------------------------------------

        /// <summary>
        /// The connector object.
        /// </summary>
        public Connector Connector { get; }

        /// <summary>
        /// Whether the device status is to be refreshed at regular intervals.
        /// </summary>
        public bool DeviceStatusUpdateNeeded
        {
            // Returns the stored polling preference, which can differ from whether the timer is
            // running while no port is connected.
            get => _deviceStatusUpdateNeeded;
            // The preference is stored first, so it survives while disconnected and
            // OnConnectorConnected starts the timer later if it is true; the timer itself is only
            // started or stopped when a live port exists.
            set
            {
                OnPropertyChanged(ref _deviceStatusUpdateNeeded, value);

                // With no port or a closed port the method returns early, leaving the timer as it
                // is; OnConnectorDisconnected has already stopped it in that case.
                if(_connectedPort is null || !_connectedPort.IsConnected)
                    return;

                // Turning polling on starts ticks at the interval set in OnConnectorConnected;
                // turning it off stops further status requests without clearing the last shown
                // values.
                if(value)
                {
                    _deviceStatusUpdateTimer.Start();
                }
                else
                {
                    _deviceStatusUpdateTimer.Stop();
                }
            }
        }

        /// <summary>
        /// The device status context.
        /// </summary>
        [SuppressMessage("Style", "IDE0053:Use expression body for lambda expression")]
        public DeviceStatusContext DeviceStatusContext { get; }
            = new DeviceStatusContext();

        /// <summary>
        /// The connection quality context.
        /// </summary>
        [SuppressMessage("Style", "IDE0053:Use expression body for lambda expression")]
        public ConnectionQualityContext ConnectionQualityContext { get; }
            = new ConnectionQualityContext();

        /// <summary>
        /// The device configuration context.
        /// </summary>
        [SuppressMessage("Style", "IDE0053:Use expression body for lambda expression")]
        public DeviceConfigurationContext DeviceConfigurationContext { get; }
            = new DeviceConfigurationContext();

        /// <summary>
        /// The register context.
        /// </summary>
        [SuppressMessage("Style", "IDE0053:Use expression body for lambda expression")]
        public RegisterContext RegisterContext { get; }
            = new RegisterContext();

        /// <summary>
        /// The CAN channel context.
        /// </summary>
        [SuppressMessage("Style", "IDE0053:Use expression body for lambda expression")]
        public CanChannelContext CanChannelContext { get; }
            = new CanChannelContext(CanChannelID.CAN0);

        /// <summary>
        /// The CAN frame to transmit context.
        /// </summary>
        [SuppressMessage("Style", "IDE0053:Use expression body for lambda expression")]
        public CanFrameToTransmitContext CanFrameToTransmitContext { get; }
            = new CanFrameToTransmitContext();

        /// <summary>
        /// The collection of log messages.
        /// </summary>
        [SuppressMessage("Style", "IDE0053:Use expression body for lambda expression")]
        public ObservableCollection<LogMessage> LogMessages { get; }
            = new ObservableCollection<LogMessage>();

        /// <summary>
        /// The collection of received CAN frame messages.
        /// </summary>
        [SuppressMessage("Style", "IDE0053:Use expression body for lambda expression")]
        public ObservableCollection<CanFrameMessageInfo> ReceivedCanFrameMessages { get; }
            = new ObservableCollection<CanFrameMessageInfo>();

        /// <summary>
        /// Whether CAN-specific settings can be enabled (i.e. when a device is connected, but not through CAN).
        /// </summary>
        public bool CanSettingsEnabled => _connectedPort is not null and not CAN;

        //---------------------------------------------------------------------
        // Initialization and clean-up
        //---------------------------------------------------------------------

        /// <summary>
        /// Default constructor.
        /// </summary>
        public MainViewModel()
        {
            // SynchronizationContext.Current is taken from the constructing thread; AddLogMessage,
            // RestorePersistentData and the CAN frame list all marshal through it.
            _uiContext = SynchronizationContext.Current;

            // Only USB and CAN are requested; since None is not in this array,
            // CheckConnectionInterfacesAvailability checks exactly these two types.
            InterfaceType[] interfaceTypes = new[] { InterfaceType.USB, InterfaceType.CAN };
            Connector = new Connector(interfaceTypes);
            // Both handlers are attached before anything can select or connect an interface, so
            // the first Connected event is not missed.
            Connector.Connected += OnConnectorConnected;
            Connector.Disconnected += OnConnectorDisconnected;
            // Reports missing interfaces into the log only; construction continues either way.
            CheckConnectionInterfacesAvailability(interfaceTypes);

            // Keeps the transmit frame's protocol consistent with the channel protocol; see
            // OnCanChannelContextPropertyChanged.
            CanChannelContext.PropertyChanged += OnCanChannelContextPropertyChanged;

            // Each tick sends the three status requests; the interval is set on connection, not
            // here.
            _deviceStatusUpdateTimer.Tick += (_, _) => UpdateDeviceStatus();

            // Runs last because it needs the Connector and its interfaces to exist to pick the
            // saved interface and connection.
            RestorePersistentData();
        }

        /// <summary>
        /// Save persistent application data into configuration file.
        /// </summary>
        public void SavePersistentData()
        {
            // May be null when no interface is selected; every setting below then falls back to a
            // default or 0.
            IConnectionInterface? connectionInterface = Connector.SelectedConnectionInterface;
            // With no selected interface the stored value is the integer of the enum's default,
            // which RestorePersistentData then checks with Enum.IsDefined.
            Settings.Default.SelectedInterface = (int)(connectionInterface?.InterfaceType ?? default);

            // The connection is saved as its position in the available list, found by port name,
            // since the selection object itself is not persisted.
            var index = -1;
            if (connectionInterface?.SelectedConnection is not null)
                index = connectionInterface.AvailableConnections.IndexOf(x => x.PortName == connectionInterface.SelectedConnection.PortName);

            // A missing selection or a port no longer in the list both store 0, e.g. selected
            // "COM5" in [COM3, COM5] stores 1, but "COM7" stores 0.
            if (index == -1)
                index = 0;
            Settings.Default.SelectedConnection = index;

            // One integer slot holds the USB baud rate or the CAN arbitration baud rate depending
            // on the interface type; any other interface stores 0.
            Settings.Default.SelectedBaudrate = connectionInterface switch
            {
                USBConnectionInterface usbConnectionInterface => (int)usbConnectionInterface.BaudRate,
                CANConnectionInterface canConnectionInterface => (int)canConnectionInterface.ArbitrationBaudRate,
                _ => 0
            };

            // The preference is saved, not whether the timer is currently running.
            Settings.Default.UpdateDeviceStatus = DeviceStatusUpdateNeeded;
            Settings.Default.T1RegisterDevice = RegisterContext.T1Device;
            Settings.Default.T1RegisterIndex = RegisterContext.T1RegisterAddress;
            Settings.Default.TRegisterIndex = RegisterContext.T1000Register;

            // Nothing is written to disk until this call, so values assigned above are lost if it
            // is skipped.
            Settings.Default.Save();
        }

        //---------------------------------------------------------------------
        // Public methods
        //---------------------------------------------------------------------

        /// <summary>
        /// Refresh the list of available connections.
        /// </summary>
        public void RefreshConnections()
        {
            // Does nothing when no interface is selected.
            Connector.SelectedConnectionInterface?.RefreshAvailableConnections();
        }

        /// <summary>
        /// Write device configuration to device.
        /// </summary>
        public void WriteDeviceConfiguration()
        {
            // The request's content comes entirely from the configuration context's current
            // values.
            AddLogMessage("Writing device configuration override");
            SendRequest(DeviceConfigurationContext.CreateWriteConfigurationRequest());
        }

        /// <summary>
        /// Release device configuration from device.
        /// </summary>
        public void ReleaseDeviceConfiguration()
        {
            AddLogMessage("Releasing device configuration override");

            // Every field set to None sends a write that carries no override values, which the log
            // text describes as releasing the override.
            var unsetRequest = new WriteDeviceConfigurationRequestMessage
            {
                SpeedSelection = SpeedSelection.None,
                MasterSlaveSelection = MasterSlaveSelection.None,
                AutoNegotiation = DeviceConfigurationStatus.None,
                PacketGenerator = DeviceConfigurationStatus.None,
                LegacyMode = DeviceConfigurationStatus.None,
                UserSwitch = UserSwitch.None,
            };
            // Like every request, this is dropped silently when no port is connected.
            SendRequest(unsetRequest);
        }

        /// <summary>
        /// Read T1 register from device.
        /// </summary>
        public void ReadT1RegisterValue()
        {
            AddLogMessage("Reading T1 register");
            // The register request is built from the context's selected device and address, the
            // same values saved as settings.
            SendRequest(RegisterContext.CreateReadT1RegisterRequest());
        }

        /// <summary>
        /// Read T1000 register from device.
        /// </summary>
        public void ReadT1000RegisterValue()
        {
            AddLogMessage("Reading T1000 register");
            SendRequest(RegisterContext.CreateReadT1000RegisterRequest());
        }

        /// <summary>
        /// Set test mode for T1 100 on the device.
        /// </summary>
        public void SetTestMode100()
        {
            // No log entry is written for test mode requests, unlike the cable tests.
            SendRequest(DeviceConfigurationContext.CreateT1_100TestModeRequest());
        }

        /// <summary>
        /// Set test mode for T1 1000 on the device.
        /// </summary>
        public void SetTestMode1000()
        {
            SendRequest(DeviceConfigurationContext.CreateT1_1000TestModeRequest());
        }

        /// <summary>
        /// Perform cable connection test for T1 100.
        /// </summary>
        public void DoCableTestT1()
        {
            AddLogMessage("Starting T1 cable test");
            // The completion arrives later as T1CDTCompletion and is logged in
            // OnResponseMessageReceived.
            SendRequest(new DoCableTestT1RequestMessage());
        }

        /// <summary>
        /// Perform cable connection test for T1 1000.
        /// </summary>
        public void DoCableTestT1000()
        {
            AddLogMessage("Starting T1000 cable test");
            // Completion arrives as T1000CDTCompletion, handled together with the T1 case.
            SendRequest(new DoCableTestT1000RequestMessage());
        }

        /// <summary>
        /// Start the selected CAN channel.
        /// </summary>
        public void StartCanChannel()
        {
            AddLogMessage("Starting CAN Channel");
            // ChannelRunning is not changed here; it is set only when the CANStartChannel response
            // or a CANChannelAlreadyRunning error arrives.
            SendRequest(new CanStartChannelRequestMessage
            {
                CanChannelID = CanChannelContext.ChannelID,
            });
        }

        /// <summary>
        /// Stop the selected CAN channel.
        /// </summary>
        public void StopCanChannel()
        {
            AddLogMessage("Stopping CAN Channel");
            // ChannelRunning is cleared only when the CANStopChannel response arrives.
            SendRequest(new CanStopChannelRequestMessage
            {
                CanChannelID = CanChannelContext.ChannelID,
            });
        }

        /// <summary>
        /// Configure the selected CAN channel. Use <see cref="CanChannelContext"/>
        /// to setup the channel parameters.
        /// </summary>
        public void SetDeviceCanConfiguration()
        {
            // The channel configuration is sent before the echo configuration; both go to the same
            // connected port in that order.
            SendRequest(CanChannelContext.CreateCanChannelConfigurationRequest(false));
            SendRequest(CanChannelContext.CreateCanEchoConfigurationRequest());
        }

        /// <summary>
        /// Save the CAN configuration of the selected channel into device EEPROM.
        /// </summary>
        public void SaveCanConfigurationToEEPROM()
        {
            // Completion is only logged when the CANSaveConfig response arrives.
            SendRequest(new CanSaveConfigurationRequestMessage
            {
                CanChannelID = CanChannelContext.ChannelID,
            });
        }

        /// <summary>
        /// Load the CAN configuration of the selected channel from device EEPROM.
        /// </summary>
        public void LoadCanConfigurationFromEEPROM()
        {
            // The CANLoadConfig response triggers a re-read of the channel configuration, so the
            // context shows the loaded values.
            SendRequest(new CanLoadConfigurationRequestMessage
            {
                CanChannelID = CanChannelContext.ChannelID,
            });
        }

        /// <summary>
        /// Restore the default CAN configuration of the selected channel.
        /// </summary>
        public void RestoreDefaultCanConfiguration()
        {
            // Like loading, the CANRestoreDefault response triggers a re-read to refresh the
            // context.
            SendRequest(new CanDefaultConfigurationRequestMessage
            {
                CanChannelID = CanChannelContext.ChannelID,
            });
        }

        /// <summary>
        /// Transmit a CAN frame on the selected channel.
        /// </summary>
        public void TransmitCanFrame()
        {
            // The log entry is written before sending, so it appears even if the port turns out to
            // be closed.
            AddLogMessage("Message transmitted");
            // The frame is sent on the channel currently chosen in the channel context.
            SendRequest(CanFrameToTransmitContext.CreateCanSendMessageRequest(CanChannelContext.ChannelID));
        }

        //---------------------------------------------------------------------
        // Private methods
        //---------------------------------------------------------------------

        /// <summary>
        /// Check whether device has been detected and a suitable connection 
        /// interface is available.
        /// </summary>
        private void CheckConnectionInterfacesAvailability(params InterfaceType[] interfaceTypes)
        {
            // With no interfaces at all, a single error is logged instead of one per type.
            if (!Connector.HasConnectionInterfaces)
            {
                AddLogMessage("No connection interfaces available", true);
                return;
            }

            // InterfaceType.None in the request means all types that EnumUtils reports for
            // external usage; otherwise only the given types are checked.
            InterfaceType[] allInterfaceTypes = interfaceTypes.Contains(InterfaceType.None)
                ? EnumUtils.GetExternalUsageValues(typeof(InterfaceType)).OfType<InterfaceType>().ToArray()
                : interfaceTypes;

            foreach (InterfaceType interfaceType in allInterfaceTypes)
            {
                // Each requested type without an interface gets its own error entry, e.g. a
                // missing CAN interface logs "Connection interface CAN is not available".
                if (!Connector.HasConnectionInterface(interfaceType))
                    AddLogMessage($"Connection interface {interfaceType} is not available", true);
            }
        }

        /// <summary>
        /// Load persistent application data from configuration file 
        /// and set it to corresponding view-model.
        /// </summary>
        public void RestorePersistentData()
        {
            // Send runs the body synchronously on the captured UI context, so selection changes
            // raise property notifications on the UI thread before this method returns.
            _uiContext.Send(
                _ =>
                {
                    // The saved integer may not match any enum value, which is why Enum.IsDefined
                    // is checked before using it.
                    var interfaceType = (InterfaceType)Settings.Default.SelectedInterface;
                    // Fallback order: the saved interface if defined and present, then USB, then
                    // the first available interface; with none available nothing is selected.
                    if (Enum.IsDefined(interfaceType) && Connector.HasConnectionInterface(interfaceType))
                    {
                        Connector.SelectInterface(interfaceType);
                    }
                    else if (Connector.HasConnectionInterface(InterfaceType.USB))
                    {
                        Connector.SelectInterface(InterfaceType.USB);
                    }
                    else if (Connector.HasConnectionInterfaces)
                    {
                        Connector.SelectInterface(Connector.AllConnectionInterfaces.First().InterfaceType);
                    }

                    // The rest of the restore applies only to whichever interface ended up
                    // selected, which may differ from the saved one.
                    IConnectionInterface? connectionInterface = Connector.SelectedConnectionInterface;
                    if (connectionInterface is not null)
                    {
                        var index = Settings.Default.SelectedConnection;
                        // A saved index past the end, e.g. 2 with only two connections, falls back
                        // to the first connection; an empty list selects nothing.
                        if (index >= 0 && index < connectionInterface.AvailableConnections.Count)
                        {
                            connectionInterface.SelectConnection(connectionInterface.AvailableConnections[index].PortName);
                        }
                        else if (connectionInterface.AvailableConnections.Any())
                        {
                            connectionInterface.SelectConnection(connectionInterface.AvailableConnections.First().PortName);
                        }

                        // The connection is selected before the baud rate is applied to the
                        // interface.
                        switch (connectionInterface)
                        {
                            case USBConnectionInterface usbConnectionInterface:
                                // The shared baud rate slot is reinterpreted for the selected
                                // interface; a value that is not defined for USBBaudRate falls
                                // back to the enum's default from EnumUtils.
                                var usbBaudRateValue = (USBBaudRate)Settings.Default.SelectedBaudrate;
                                usbConnectionInterface.BaudRate
                                    = Enum.IsDefined(usbBaudRateValue) ? usbBaudRateValue : EnumUtils.GetDefaultValue<USBBaudRate>();
                                break;

                            case CANConnectionInterface canConnectionInterface:
                                // The same integer is read as a CAN arbitration baud rate here, so
                                // a value saved while USB was selected is only kept if it is also
                                // a defined CAN value.
                                var canBaudRateValue = (CanArbitrationBaudRate)Settings.Default.SelectedBaudrate;
                                canConnectionInterface.ArbitrationBaudRate
                                    = Enum.IsDefined(canBaudRateValue) ? canBaudRateValue : EnumUtils.GetDefaultValue<CanArbitrationBaudRate>();
                                break;
                        }
                    }

                    // Goes through the property setter; while no port is connected the setter only
                    // stores the flag and leaves the timer alone.
                    DeviceStatusUpdateNeeded = Settings.Default.UpdateDeviceStatus;
                    RegisterContext.T1Device = Settings.Default.T1RegisterDevice;
                    RegisterContext.T1RegisterAddress = Settings.Default.T1RegisterIndex;
                    RegisterContext.T1000Register = Settings.Default.TRegisterIndex;
                },
                null);
        }

        /// <summary>
        /// Handle a port becoming connected by sending out initial requests.
        /// </summary>
        private void OnConnectorConnected(IPort connectedPort)
        {
            // Stored before any request, because SendRequest drops everything while this field is
            // null.
            _connectedPort = connectedPort;
            // Removing the handler first keeps a reconnect of the same port object from delivering
            // each response twice.
            connectedPort.ResponseMessageReceived -= OnResponseMessageReceived;
            connectedPort.ResponseMessageReceived += OnResponseMessageReceived;

            // Device identity, software, hardware and configuration are read once per connection;
            // their responses fill the status and configuration contexts.
            SendRequest(new ReadSerialNumberRequestMessage());
            SendRequest(new ReadHardwareInfoRequestMessage());
            SendRequest(new ReadSoftwareInfoRequestMessage());
            SendRequest(new ReadDeviceConfigurationRequestMessage());

            // The CAN channel configuration is read only over a USB port; the CanSettingsEnabled
            // check likewise excludes CAN ports.
            if (connectedPort is USB)
            {
                SendRequest(new CanReadConfigurationRequestMessage
                {
                    CanChannelID = CanChannelContext.ChannelID,
                });
            }

            // The interval is set here on every connection, before the timer may be started.
            _deviceStatusUpdateTimer.Interval = cDeviceStatusUpdateInterval;

            // Polling only starts if the saved or current preference allows it.
            if (DeviceStatusUpdateNeeded)
                _deviceStatusUpdateTimer.Start();

            // An immediate status request fills the view without waiting for the first two-second
            // tick, even when polling is off.
            UpdateDeviceStatus();

            // CanSettingsEnabled is computed from _connectedPort, so its change must be announced
            // by hand on connect and disconnect.
            InvokePropertyChanged(nameof(CanSettingsEnabled));

            // The connected message is logged only if the port is still open after the initial
            // requests.
            if (connectedPort is not null && connectedPort.IsConnected)
                AddLogMessage($"Connected to port {connectedPort.PortName}, with interface {Connector.SelectedConnectionInterface}");
        }

        /// <summary>
        /// Handle a port becoming disconnected after resetting the data.
        /// </summary>
        private void OnConnectorDisconnected()
        {
            // Stopped first so no tick sends requests while the port reference is being cleared.
            _deviceStatusUpdateTimer.Stop();

            // The handler is detached before the reference is dropped, so a later connection to
            // another port does not leave this one delivering responses.
            if (_connectedPort is not null)
            {
                _connectedPort.ResponseMessageReceived -= OnResponseMessageReceived;
                _connectedPort = null;
            }

            // Contexts are cleared so stale device values do not stay visible after the
            // disconnect.
            DeviceStatusContext.ResetProperties();
            ConnectionQualityContext.ResetProperties();
            DeviceConfigurationContext.ResetProperties();
            DeviceStatusContext.ResetProperties();
            RegisterContext.ResetProperties();

            // Announced after _connectedPort is null, so bindings read false.
            InvokePropertyChanged(nameof(CanSettingsEnabled));

            AddLogMessage("Disconnected");
        }

        /// <summary>
        /// Handle CAN channel context property changes.
        /// </summary>
        private void OnCanChannelContextPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // The property name string must match the context's property name; only a switch to
            // CAN20 forces the transmit protocol, other protocol changes leave it as is.
            if (e.PropertyName == "Protocol"
                && CanChannelContext.Protocol == CanProtocolType.CAN20)
            {
                CanFrameToTransmitContext.TXProtocol = CanProtocolType.CAN20;
            }
        }

        /// <summary>
        /// Request status updates from device.
        /// </summary>
        private void UpdateDeviceStatus()
        {
            // These three reads are what the timer repeats; their responses are routed to the
            // status and connection quality contexts.
            SendRequest(new ReadStatusRequestMessage());
            SendRequest(new ReadSignalQualityIndicatorRequestMessage());
            SendRequest(new ReadCableQualityIndicatorRequestMessage());
        }

        /// <summary>
        /// Send the given request to the device. Disconnect in case the port was 
        /// closed unexpectedly.
        /// </summary>
        private void SendRequest(RequestMessage requestMessage)
        {
            // With no connected port the request is discarded without a log entry, e.g. button
            // presses before connecting do nothing.
            if(_connectedPort is null)
                return;

            // A port object that exists but reports closed is treated as lost: an error is logged
            // and the Connector is told to disconnect instead of sending.
            if (!_connectedPort.IsConnected)
            {
                AddLogMessage("The port is closed.", true);
                Connector.Disconnect();
                return;
            }

            // The message serializes itself onto the port; the reply comes back through
            // OnResponseMessageReceived.
            requestMessage.SendTo(_connectedPort);
        }

        /// <summary>
        /// Add a log message to the collection.
        /// </summary>
        private void AddLogMessage(string message)
        {
            // Normal entries are logged with the error flag off.
            AddLogMessage(message, false);
        }

        /// <summary>
        /// Add a log message to the collection.
        /// </summary>
        private void AddLogMessage(string message, bool error)
        {
            // Send marshals the add onto the UI context and waits for it, so the bound collection
            // is only changed there, whichever thread calls this.
            _uiContext.Send(_ => LogMessages.Add(new LogMessage(message, error)), null);
        }

        /// <summary>
        /// Apply the response message coming from a port to its corresponding view model.
        /// </summary>
        [SuppressMessage("Style", "IDE0011:Add Braces")]
        private void OnResponseMessageReceived(ResponseMessage responseMessage)
        {
            // Each response ID is handled by exactly one case; IDs with no case are ignored
            // without logging.
            switch (responseMessage.ID)
            {
                case MessageID.ReadHardwareInfo:
                case MessageID.ReadSoftwareInfo:
                case MessageID.ReadSerialNumber:
                case MessageID.ReadStatus:
                    // Status, identity and version responses all feed the same device status
                    // context.
                    DeviceStatusContext.ApplyResponse(responseMessage);
                    break;

                case MessageID.ConfigureDevice:
                    DeviceConfigurationContext.ApplyResponse(responseMessage);
                    break;

                case MessageID.ReadT1Register:
                case MessageID.ReadT1000Register:
                    RegisterContext.ApplyResponse(responseMessage);
                    break;

                case MessageID.CanReadCanChannelConfiguration:
                    CanChannelContext.ApplyResponse(responseMessage);
                    break;

                // Operational status and cable quality go to the connection quality context.
                case MessageID.OperationalStatus:
                case MessageID.CableQualityIndicator:
                    ConnectionQualityContext.ApplyResponse(responseMessage);
                    break;

                case MessageID.T1CDTCompletion:
                case MessageID.T1000CDTCompletion:
                    // Cable test results update connection quality and also produce a log line
                    // naming the link, e.g. T1000CDTCompletion logs "T1000 cable test has been
                    // finished".
                    ConnectionQualityContext.ApplyResponse(responseMessage);
                    string linkType = responseMessage.ID == MessageID.T1CDTCompletion ? "T1" : "T1000";
                    AddLogMessage(linkType + " cable test has been finished");
                    break;

                case MessageID.ConfigurationOverride:
                    // After a configuration override, refresh the device configuration and save it
                    SendRequest(new ReadDeviceConfigurationRequestMessage());
                    // The save request is sent after the read request, both in this handler,
                    // without waiting for the read's response.
                    SendRequest(new SaveDeviceConfigurationRequestMessage());
                    break;

                case MessageID.CANLoadConfig:
                    AddLogMessage("CAN Configuration loaded");
                    // The load acknowledgement carries no configuration, so a fresh read is
                    // requested to update the channel context.
                    SendRequest(new CanReadConfigurationRequestMessage
                    {
                        CanChannelID = CanChannelContext.ChannelID,
                    });
                    break;

                case MessageID.CANSaveConfig:
                    // Saving changes nothing shown, so only a log entry is written.
                    AddLogMessage("CAN Configuration saved");
                    break;

                case MessageID.CANRestoreDefault:
                    AddLogMessage("CAN Default configuration loaded");
                    // As with loading, the defaults are read back so the context reflects the
                    // device.
                    SendRequest(new CanReadConfigurationRequestMessage
                    {
                        CanChannelID = CanChannelContext.ChannelID,
                    });

                    break;

                // Start/stop do not return any status to update context,
                // so update it directly here:
                case MessageID.CANStartChannel:
                    // Set from the acknowledgement, since no configuration read follows a start.
                    CanChannelContext.ChannelRunning = true;
                    AddLogMessage("CAN Channel started");
                    break;

                case MessageID.CANStopChannel:
                    // Cleared from the acknowledgement, mirroring the start case.
                    CanChannelContext.ChannelRunning = false;
                    AddLogMessage("CAN Channel stopped");
                    break;

                case MessageID.CANReceivedMessageExtended:
                case MessageID.CANReceivedMessageStandard:
                    // The type check guards the cast; a message with one of these IDs but another
                    // type is skipped.
                    if (responseMessage is CanReceivedMessageResponseMessage receivedMessageResponse)
                        _uiContext.Send(_ => ReceivedCanFrameMessages.Add(new CanFrameMessageInfo(receivedMessageResponse)), null);
                    break;

                case MessageID.CANErrorFrame:
                    // Error frames go into the same list as received frames, wrapped in a
                    // CanFrameMessageInfo.
                    _uiContext.Send(_ => ReceivedCanFrameMessages.Add(new CanFrameMessageInfo((CanErrorFrameResponseMessage)responseMessage)), null);
                    break;

                case MessageID.GeneralError:
                    var generalErrorResponseMessage = (GeneralErrorResponseMessage)responseMessage;
                    // Tracks whether this error was handled without needing to be shown; only then
                    // is the error text kept out of the log.
                    var messageLogged = false;

                    switch (generalErrorResponseMessage.ErrorType)
                    {
                        // CAN channel is already running
                        case GeneralErrorType.CANChannelAlreadyRunning:
                            // If the context believed the channel was stopped, it is marked
                            // running and the error is not logged; if it already showed running,
                            // the error text is logged.
                            if (!CanChannelContext.ChannelRunning)
                            {
                                CanChannelContext.ChannelRunning = true;
                                messageLogged = true;
                            }
                            break;

                        // CAN Channel should be started
                        case GeneralErrorType.CANChannelNotRunning:
                            // Starting the channel sends a start request and logs "Starting CAN
                            // Channel"; the error text is still logged afterwards because
                            // messageLogged stays false.
                            StartCanChannel();
                            break;
                    }

                    // Every general error not resolved by the already-running case is logged as an
                    // error entry.
                    if (!messageLogged)
                        AddLogMessage(generalErrorResponseMessage.ErrorMessage, true);
                    break;
            }
        }
    }
}
