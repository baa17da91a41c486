using System;
using System.Collections.Concurrent;
using System.Linq;
using Device;
using TorvoTo._1000baseT1.Api;
using TorvoTo._1000baseT1.Api.Connection;
using TorvoTo._1000baseT1.Api.Connection.Ports;
using TorvoTo._1000baseT1.Api.Misc;
using TorvoTo._1000baseT1.Api.RequestMessages;
using TorvoTo._1000baseT1.Api.RequestMessages.CANCommunicationControl;
using TorvoTo._1000baseT1.Api.RequestMessages.DeviceConfiguration;
using TorvoTo._1000baseT1.Api.ResponseMessages;
using TorvoTo._1000baseT1.Api.ResponseMessages.CANCommunicationControl;
using TorvoTo._1000baseT1.Api.ResponseMessages.Miscellaneous;
using TorvoTo._1000baseT1.PcApp.Misc;
using TorvoTo._1000baseT1.PcApp.Models.Contexts;
using TorvoTo.InterfaceDrivers.Kvaser;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The app's jobs through the contexts that they use, over USB to the device stand-in.
    /// </summary>
    public sealed class UsbSession : IDisposable
    {
        private readonly PtyPair pty = new PtyPair();
        public MediaConverter Device { get; }
        public USB Port { get; }
        public BlockingCollection<ResponseMessage> Responses { get; } = new BlockingCollection<ResponseMessage>();

        public UsbSession()
        {
            Device = MediaConverter.OverUsb(pty.B);
            Port = new USB(pty.A);
            Port.ResponseMessageReceived += Responses.Add;
            Port.Connect(Driver.BaudRate.RS232_115200);
        }

        /// <summary>
        /// Sends the request and hands the reply to the context, as MainViewModel does.
        /// </summary>
        public ResponseMessage Apply(IResponseApplicable context, RequestMessage request)
        {
            request.SendTo(Port);
            var response = Responses.Next();
            context.ApplyResponse(response);
            return response;
        }

        public ResponseMessage Send(RequestMessage request)
        {
            request.SendTo(Port);
            return Responses.Next();
        }

        public void Dispose()
        {
            Port.Disconnect();
            Device.Dispose();
            pty.Dispose();
        }
    }

    public class AppTests
    {
        // P2, over CAN
        [Fact]
        public void ConnectReadsTheDeviceAndDisconnectResetsTheView()
        {
            var connector = new Connector(InterfaceType.USB, InterfaceType.CAN);
            connector.SelectInterface(InterfaceType.CAN);
            var can = (CANConnectionInterface)connector.SelectedConnectionInterface;
            can.SelectConnection(can.AvailableConnections[0].PortName);
            can.RefreshAvailableConnections();
            Assert.Equal(KvaserInterfaceFactory.VirtualChannelCount, can.AvailableConnections.Count);
            Assert.Same(can.AvailableConnections[0], can.SelectedConnection);
            using var device = MediaConverter.OverCan(new KvaserInterfaceFactory().GetInterfaces().Cast<KvaserCanInterface>().Last());
            device.SerialNumber = 0x00C0FFEE;
            device.Override[1] = 2;
            var responses = new BlockingCollection<ResponseMessage>();
            connector.Connected += port => port.ResponseMessageReceived += responses.Add;
            var status = new DeviceStatusContext();
            var configuration = new DeviceConfigurationContext();

            connector.Connect();
            var port = Assert.IsType<TorvoTo._1000baseT1.Api.Connection.Ports.CAN>(can.SelectedConnection);
            Assert.True(connector.IsConnected);
            foreach (var request in new RequestMessage[] { new ReadSerialNumberRequestMessage(), new ReadHardwareInfoRequestMessage(), new ReadSoftwareInfoRequestMessage() })
            {
                request.SendTo(port);
                status.ApplyResponse(responses.Next());
            }
            new ReadDeviceConfigurationRequestMessage().SendTo(port);
            configuration.ApplyResponse(responses.Next());
            Assert.Equal("00C0FFEE", status.SerialNumber);
            Assert.Equal("0203", status.HardwareNumber);
            Assert.Equal("1.0", status.SoftwareNumber);
            Assert.Equal(MasterSlaveSelection.Slave, configuration.MasterSlaveSelection);
            Assert.Equal(SpeedSelection.Speed1000, configuration.SpeedSelection);

            connector.Disconnect();
            status.ResetProperties();
            configuration.ResetProperties();
            Assert.False(connector.IsConnected);
            Assert.Null(status.SerialNumber);
            Assert.Equal(MasterSlaveSelection.None, configuration.MasterSlaveSelection);
        }

        // P3
        [Fact]
        public void StatusAndQualityReadsShowTheLinks()
        {
            using var session = new UsbSession();
            session.Device.T1LinkUp = true;
            session.Device.TX100LinkUp = true;
            session.Device.SignalQuality = 12;
            session.Device.InsertionLoss = 3;
            session.Device.ReturnLoss = -1;
            var status = new DeviceStatusContext();
            var quality = new ConnectionQualityContext();

            session.Apply(status, new ReadStatusRequestMessage());
            session.Apply(quality, new ReadSignalQualityIndicatorRequestMessage());
            session.Apply(quality, new ReadCableQualityIndicatorRequestMessage());

            Assert.Equal("1000 Mb/s", status.T1LinkSpeed);
            Assert.True(status.T1LinkUp);
            Assert.True(status.T1IsMaster);
            Assert.False(status.T1AutoNegotiationEnabled);
            Assert.Equal("100 Mb/s", status.T1000LinkSpeed);
            Assert.False(status.T1000IsMaster);
            Assert.Equal("12/16", quality.SignalQuality);
            Assert.Equal("3 dB", quality.CableInsertionLoss);
            Assert.Equal("Measurement Failed", quality.CableReturnLoss);
        }

        // P4
        [Fact]
        public void ConfigurationOverrideIsWrittenReadBackSavedAndReleased()
        {
            using var session = new UsbSession();
            var configuration = new DeviceConfigurationContext
            {
                SpeedSelection = SpeedSelection.Speed100,
                MasterSlaveSelection = MasterSlaveSelection.Slave,
                AutoNegotiation = DeviceConfigurationStatus.Enabled,
                PacketGenerator = DeviceConfigurationStatus.Enabled,
                LegacyMode = DeviceConfigurationStatus.Disabled,
                UserSwitch = UserSwitch.On
            };

            Assert.Equal(MessageID.ConfigurationOverride, session.Send(configuration.CreateWriteConfigurationRequest()).ID);
            configuration.ResetProperties();
            session.Apply(configuration, new ReadDeviceConfigurationRequestMessage());
            session.Send(new SaveDeviceConfigurationRequestMessage());
            Assert.Equal(SpeedSelection.Speed100, configuration.SpeedSelection);
            Assert.Equal(MasterSlaveSelection.Slave, configuration.MasterSlaveSelection);
            Assert.Equal(DeviceConfigurationStatus.Enabled, configuration.PacketGenerator);
            Assert.Equal(UserSwitch.On, configuration.UserSwitch);
            Assert.Equal(new byte[] { 1, 2, 2, 2, 1, 2 }, session.Device.SavedOverride);

            session.Send(new WriteDeviceConfigurationRequestMessage());
            session.Apply(configuration, new ReadDeviceConfigurationRequestMessage());
            Assert.Equal(SpeedSelection.Speed1000, configuration.SpeedSelection);
            Assert.Equal(MasterSlaveSelection.Master, configuration.MasterSlaveSelection);
            Assert.Equal(UserSwitch.Off, configuration.UserSwitch);
        }

        // P5
        [Fact]
        public void TestModesReachTheDevice()
        {
            using var session = new UsbSession();
            var configuration = new DeviceConfigurationContext { TestMode100 = TestMode100.TestMode4, TestMode1000 = TestMode1000.TestMode7 };

            Assert.Equal(MessageID.T1_100TestMode, session.Send(configuration.CreateT1_100TestModeRequest()).ID);
            Assert.Equal(MessageID.T1_1000TestMode, session.Send(configuration.CreateT1_1000TestModeRequest()).ID);

            Assert.Equal(4, session.Device.TestMode100);
            Assert.Equal(7, session.Device.TestMode1000);
        }

        // P6
        [Fact]
        public void CableTestsReportTheirResults()
        {
            using var session = new UsbSession();
            session.Device.T1CableTestResult = (byte)CableTestResult.Short;
            session.Device.T1DistanceToFault = 17;
            new byte[] { 0, 1, 2, 3 }.CopyTo(session.Device.T1000CableTestResults, 0);
            var quality = new ConnectionQualityContext();

            Assert.Equal(MessageID.DoCableTestT1, session.Send(new DoCableTestT1RequestMessage()).ID);
            var completion = session.Responses.Next();
            Assert.Equal(MessageID.T1CDTCompletion, completion.ID);
            quality.ApplyResponse(completion);
            Assert.Equal(MessageID.DoCableTestT1000, session.Send(new DoCableTestT1000RequestMessage()).ID);
            completion = session.Responses.Next();
            Assert.Equal(MessageID.T1000CDTCompletion, completion.ID);
            quality.ApplyResponse(completion);

            Assert.Equal(CableTestResult.Short, quality.T1CableTestResult);
            Assert.Equal(17, quality.T1CableTestDistanceToFault);
            Assert.Equal(CableTestResult.Normal, quality.T1000CableTestResultPairA);
            Assert.Equal(CableTestResult.Open, quality.T1000CableTestResultPairB);
            Assert.Equal(CableTestResult.Short, quality.T1000CableTestResultPairC);
            Assert.Equal(CableTestResult.Failed, quality.T1000CableTestResultPairD);
        }

        // P7
        [Fact]
        public void RegistersAreReadByDeviceAndAddressOrNumber()
        {
            using var session = new UsbSession();
            session.Device.T1Registers[(1, 0x0834)] = 0x1234;
            session.Device.T1Registers[(3, 0x0834)] = 0x9999;
            session.Device.T1000Registers[2] = 0x0141;
            var registers = new RegisterContext { T1Device = 1, T1RegisterAddress = 0x0834, T1000Register = 2 };

            Assert.Equal(MessageID.ReadT1Register, session.Apply(registers, registers.CreateReadT1RegisterRequest()).ID);
            Assert.Equal(MessageID.ReadT1000Register, session.Apply(registers, registers.CreateReadT1000RegisterRequest()).ID);

            Assert.Equal("0x1234", registers.T1RegisterValue);
            Assert.Equal("0x0141", registers.T1000RegisterValue);
        }

        // P8
        [Fact]
        public void CanChannelIsConfiguredStartedStoppedSavedLoadedAndReset()
        {
            using var session = new UsbSession();
            var channel = new CanChannelContext(CanChannelID.CAN0)
            {
                Protocol = CanProtocolType.ISOCANFD,
                AutoStart = true,
                ArbitrationBaudRate = CanArbitrationBaudRate._250K,
                ArbitrationSamplePoint = SamplePoint._80,
                ArbitrationSJW = 4,
                DataBaudRate = CanDataBaudRate._5M,
                DataSJW = 2,
                TXEcho = true
            };
            var read = new CanReadConfigurationRequestMessage { CanChannelID = channel.ChannelID };

            session.Send(channel.CreateCanChannelConfigurationRequest(false));
            session.Send(channel.CreateCanEchoConfigurationRequest());
            Assert.Equal(MessageID.CANSaveConfig, session.Send(new CanSaveConfigurationRequestMessage { CanChannelID = channel.ChannelID }).ID);
            Assert.Equal(MessageID.CANStartChannel, session.Send(new CanStartChannelRequestMessage { CanChannelID = channel.ChannelID }).ID);
            Assert.True(session.Device.CanRunning);
            Assert.Equal(MessageID.CANStopChannel, session.Send(new CanStopChannelRequestMessage { CanChannelID = channel.ChannelID }).ID);
            Assert.False(session.Device.CanRunning);

            Assert.Equal(MessageID.CANRestoreDefault, session.Send(new CanDefaultConfigurationRequestMessage { CanChannelID = channel.ChannelID }).ID);
            session.Apply(channel, read);
            Assert.Equal(CanProtocolType.CAN20, channel.Protocol);
            Assert.Equal(CanArbitrationBaudRate._500K, channel.ArbitrationBaudRate);
            Assert.False(channel.TXEcho);

            Assert.Equal(MessageID.CANLoadConfig, session.Send(new CanLoadConfigurationRequestMessage { CanChannelID = channel.ChannelID }).ID);
            session.Apply(channel, read);
            Assert.Equal(CanProtocolType.ISOCANFD, channel.Protocol);
            Assert.True(channel.AutoStart);
            Assert.False(channel.SilentMode);
            Assert.Equal(CanArbitrationBaudRate._250K, channel.ArbitrationBaudRate);
            Assert.Equal(SamplePoint._80, channel.ArbitrationSamplePoint);
            Assert.Equal(4, channel.ArbitrationSJW);
            Assert.Equal(CanDataBaudRate._5M, channel.DataBaudRate);
            Assert.Equal(SamplePoint._85, channel.DataSamplePoint);
            Assert.Equal(2, channel.DataSJW);
            Assert.True(channel.TXEcho);
            Assert.False(channel.RXEcho);
        }

        // P9
        [Fact]
        public void TransmittedFrameIsEchoedAndErrorFramesAreListed()
        {
            using var session = new UsbSession();
            session.Device.CanChannel.TxEcho = true;
            session.Send(new CanStartChannelRequestMessage());
            var frame = new CanFrameToTransmitContext
            {
                TXProtocol = CanProtocolType.ISOCANFD,
                TxFrameIdType = CANFrameIdType.ExtendedID,
                CanID = 0x1ABCDEF0,
                BRS = true,
                DLC = 12
            };
            frame.FrameToTransmitData[0].Byte = 0xA5;
            frame.FrameToTransmitData[11].Byte = 0x3C;

            Assert.Equal(MessageID.CANSendMessage, session.Send(frame.CreateCanSendMessageRequest(CanChannelID.CAN0)).ID);
            var echo = new CanFrameMessageInfo(Assert.IsType<CanReceivedMessageResponseMessage>(session.Responses.Next()));
            session.Device.SignalErrorFrame((byte)CANErrorType.AckError);
            var error = new CanFrameMessageInfo(Assert.IsType<CanErrorFrameResponseMessage>(session.Responses.Next()));

            Assert.Equal("1ABCDEF0", echo.Id);
            Assert.Equal("Tx", echo.Direction);
            Assert.Equal(12, echo.DLC);
            Assert.Equal("A5 00 00 00 00 00 00 00 00 00 00 3C ", echo.Data);
            Assert.Equal("BRS,FDF", echo.Flags);
            Assert.Equal("Error frame: AckError", error.Data);
        }

        // P10
        [Fact]
        public void DeviceErrorsAreLoggedAsErrors()
        {
            using var session = new UsbSession();

            var notRunning = Assert.IsType<GeneralErrorResponseMessage>(session.Send(new CanSendMessageRequestMessage()));
            session.Send(new CanStartChannelRequestMessage());
            var alreadyRunning = Assert.IsType<GeneralErrorResponseMessage>(session.Send(new CanStartChannelRequestMessage()));
            var log = new LogMessage(notRunning.ErrorMessage, true);

            Assert.Equal(GeneralErrorType.CANChannelNotRunning, notRunning.ErrorType);
            Assert.Equal(GeneralErrorType.CANChannelAlreadyRunning, alreadyRunning.ErrorType);
            Assert.Equal("The CAN channel is not running.", log.Message);
            Assert.True(log.Error);
        }

        [Fact]
        public void FrameToTransmitRules()
        {
            var frame = new CanFrameToTransmitContext { DLC = 3 };
            frame.FrameToTransmitData[0].Byte = 1;
            frame.FrameToTransmitData[2].Byte = 3;
            frame.DLC = 2;
            frame.DLC = 4;
            Assert.Equal(new byte[] { 1, 0, 0, 0 }, frame.FrameToTransmitData.Select(x => x.Byte));

            Assert.Equal(2047, frame.TxMaxCanID);
            Assert.Equal(8, frame.TxMaxDLC);
            frame.TxFrameIdType = CANFrameIdType.ExtendedID;
            Assert.Equal(0x1FFFFFFF, frame.TxMaxCanID);

            frame.RTR = true;
            frame.BRS = true;
            Assert.False(frame.TxDataIsEnabled);
            var classic = frame.CreateCanSendMessageRequest(CanChannelID.CAN0);
            Assert.True(classic.RTR);
            Assert.False(classic.BRS);
            Assert.False(classic.FDF);
            Assert.True(classic.ExtendedIDUsed);

            frame.TXProtocol = CanProtocolType.ISOCANFD;
            Assert.True(frame.TxDataIsEnabled);
            Assert.Equal(64, frame.TxMaxDLC);
            var fd = frame.CreateCanSendMessageRequest(CanChannelID.CAN0);
            Assert.False(fd.RTR);
            Assert.True(fd.BRS);
            Assert.True(fd.FDF);
        }

        [Fact]
        public void QualityAndStatusRules()
        {
            var quality = new ConnectionQualityContext();
            quality.ApplyResponse(ResponseMessage.Create(MessageID.CableQualityIndicator, new byte[] { 0xFF, 20 }));
            Assert.Equal("Measurement Failed", quality.CableInsertionLoss);
            Assert.Equal("20 dB", quality.CableReturnLoss);

            var status = new DeviceStatusContext();
            status.ApplyResponse(ResponseMessage.Create(MessageID.ReadStatus, new byte[] { 0b11, 0b11 }));
            Assert.Equal("1000 Mb/s", status.T1LinkSpeed);
            Assert.Equal("1000 Mb/s", status.T1000LinkSpeed);
            status.ApplyResponse(ResponseMessage.Create(MessageID.ReadStatus, new byte[] { 0b01, 0b00 }));
            Assert.Equal("100 Mb/s", status.T1LinkSpeed);
            Assert.Equal(string.Empty, status.T1000LinkSpeed);
            Assert.False(status.T1000LinkUp);
            status.ApplyResponse(ResponseMessage.Create(MessageID.ReadSoftwareInfo, new byte[] { 2, 5 }));
            Assert.Equal("2.5", status.SoftwareNumber);
        }

        [Fact]
        public void ResetPropertiesClearsOnlyWhatWasRead()
        {
            var registers = new RegisterContext { T1Device = 7, T1RegisterAddress = 0x10, T1000Register = 4 };
            registers.ApplyResponse(ResponseMessage.Create(MessageID.ReadT1Register, new byte[] { 0x34, 0x12 }));
            var quality = new ConnectionQualityContext();
            quality.ApplyResponse(ResponseMessage.Create(MessageID.T1CDTCompletion, new byte[] { 1, 5, 0, 0, 0 }));

            registers.ResetProperties();
            quality.ResetProperties();

            Assert.Null(registers.T1RegisterValue);
            Assert.Equal((7, 0x10, 4), (registers.T1Device, registers.T1RegisterAddress, registers.T1000Register));
            Assert.Null(quality.T1CableTestResult);
            Assert.Null(quality.T1CableTestDistanceToFault);
        }
    }
}
