using System;
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using Device;
using TorvoTo._1000baseT1.Api;
using TorvoTo._1000baseT1.Api.Connection;
using TorvoTo._1000baseT1.Api.Connection.Ports;
using TorvoTo._1000baseT1.Api.Misc;
using TorvoTo._1000baseT1.Api.RequestMessages;
using TorvoTo._1000baseT1.Api.RequestMessages.DeviceConfiguration;
using TorvoTo._1000baseT1.Api.ResponseMessages;
using TorvoTo._1000baseT1.Api.ResponseMessages.CANCommunicationControl;
using TorvoTo._1000baseT1.Api.ResponseMessages.DeviceConfiguration;
using TorvoTo._1000baseT1.Api.ResponseMessages.ProductInformation;
using TorvoTo._1000baseT1.Api.Utils;
using Xunit;
using InterfaceType = TorvoTo._1000baseT1.Api.Connection.InterfaceType;
using BaudRate = Driver.BaudRate;
using RS232 = Driver.RS232;

namespace Tests
{
    public class ApiTests
    {
        [Fact]
        public void ConnectorReachesTheDeviceOverUsb()
        {
            using var pty = new PtyPair();
            using var device = MediaConverter.OverUsb(pty.B);
            device.SerialNumber = 0x00012345;
            device.HardwareVersion = new byte[] { 0x03, 0x01 };
            device.SoftwareMajor = 2;
            device.SoftwareMinor = 5;
            device.Override[0] = 1;
            var connector = new Connector(InterfaceType.USB, InterfaceType.CAN);
            connector.SelectInterface(InterfaceType.USB);
            var usb = Assert.IsType<USBConnectionInterface>(connector.SelectedConnectionInterface);
            usb.SelectedConnection = new USB(pty.A);
            usb.BaudRate = USBBaudRate._921600;
            var responses = new BlockingCollection<ResponseMessage>();
            IPort port = null;
            connector.Connected += connected =>
            {
                port = connected;
                port.ResponseMessageReceived += responses.Add;
            };

            connector.Connect();
            Assert.True(connector.IsConnected);
            Assert.Equal("00012345", port.Ask<ReadSerialNumberResponseMessage>(responses, new ReadSerialNumberRequestMessage()).SerialNumber);
            Assert.Equal("0301", port.Ask<ReadHardwareInfoResponseMessage>(responses, new ReadHardwareInfoRequestMessage()).HardwareNumber);
            var software = port.Ask<ReadSoftwareInfoResponseMessage>(responses, new ReadSoftwareInfoRequestMessage());
            Assert.Equal((2, 5), (software.Major, software.Minor));
            var configuration = port.Ask<ReadDeviceConfigurationResponseMessage>(responses, new ReadDeviceConfigurationRequestMessage());
            Assert.Equal(MessageID.ConfigureDevice, configuration.ID);
            Assert.Equal(SpeedSelection.Speed100, configuration.SpeedSelection);
            Assert.Equal(MasterSlaveSelection.Master, configuration.MasterSlaveSelection);
            Assert.Equal(DeviceConfigurationStatus.Disabled, configuration.AutoNegotiation);
            var can = port.Ask<CanReadConfigurationResponseMessage>(responses, new CanReadConfigurationRequestMessage());
            Assert.Equal(CanArbitrationBaudRate._500K, can.ArbitrationBaudRate);
            Assert.Equal(CanDataBaudRate._2M, can.DataBaudRate);
            Assert.Equal(SamplePoint._85, can.ArbitrationSamplePoint);

            bool disconnected = false;
            connector.Disconnected += () => disconnected = true;
            connector.Disconnect();
            Assert.True(disconnected);
            Assert.False(connector.IsConnected);
        }

        [Fact]
        public void ReplySplitAcrossReadsAfterNoiseAndUnknownIdReachTheHandler()
        {
            using var pty = new PtyPair();
            using var device = new SerialPort(pty.B);
            device.Open();
            var usb = new USB(pty.A);
            var responses = new BlockingCollection<ResponseMessage>();
            usb.ResponseMessageReceived += responses.Add;
            usb.Connect(BaudRate.RS232_115200);

            byte[] reply = new RS232.Frame((Driver.MessageID)MessageID.ReadSoftwareInfo, new byte[] { 4, 7 }).GetBytes(true);
            Thread.Sleep(600);
            device.Write(new byte[] { 0xAA, 0x55 }.Concat(reply.Take(4)).ToArray(), 0, 6);
            Thread.Sleep(100);
            device.Write(reply, 4, reply.Length - 4);
            var software = Assert.IsType<ReadSoftwareInfoResponseMessage>(responses.Next());
            Assert.Equal((4, 7), (software.Major, software.Minor));

            byte[] unknown = new RS232.Frame((Driver.MessageID)0x99, new byte[] { 1, 2, 3 }).GetBytes(true);
            device.Write(unknown, 0, unknown.Length);
            var plain = responses.Next();
            Assert.Equal(typeof(ResponseMessage), plain.GetType());
            Assert.Equal((MessageID)0x99, plain.ID);
            Assert.Equal(new byte[] { 1, 2, 3 }, plain.Data);
            usb.Disconnect();
        }

        [Fact]
        public void ConnectToAMissingPortFailsQuietly()
        {
            var connector = new Connector(InterfaceType.USB);
            connector.SelectInterface(InterfaceType.USB);
            connector.SelectedConnectionInterface.SelectedConnection = new USB("/dev/no-such-port");
            IPort connected = null;
            connector.Connected += port => connected = port;

            connector.Connect();
            Assert.NotNull(connected);
            Assert.False(connected.IsConnected);
            Assert.False(connector.IsConnected);
            connector.Disconnect();
        }

        [Fact]
        public void EnumUtilsRules()
        {
            Assert.Equal(USBBaudRate._115200, EnumUtils.GetDefaultValue<USBBaudRate>());
            Assert.Equal(CanArbitrationBaudRate._500K, EnumUtils.GetDefaultValue<CanArbitrationBaudRate>());
            Assert.Equal(CanDataBaudRate._2M, EnumUtils.GetDefaultValue<CanDataBaudRate>());
            Assert.Equal(SamplePoint._85, EnumUtils.GetDefaultValue<SamplePoint>());
            Assert.Equal(SpeedSelection.None, EnumUtils.GetDefaultValue<SpeedSelection>());
            Assert.Equal(new Enum[] { InterfaceType.USB, InterfaceType.CAN }, EnumUtils.GetExternalUsageValues(typeof(InterfaceType)));
            Assert.Equal(3, EnumUtils.GetExternalUsageValues(typeof(SpeedSelection)).Count());
        }
    }
}
