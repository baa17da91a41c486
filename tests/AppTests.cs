/*
 * Drives the desktop app's MainViewModel end to end against a MediaConverter device, reached over
 * a pseudo-terminal or a CAN channel, and also checks a few single contexts. AppStart points the
 * user settings at a temporary folder and builds models from them. UsbApp connects a fresh model
 * over USB; on Dispose it waits for outstanding replies, then closes the model's port, the device
 * and the pty in that order. Most tests set device state, call the model, then poll with
 * Helpers.WaitUntil, since replies arrive on other threads.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using Device;
using TorvoTo._1000baseT1.Api;
using TorvoTo._1000baseT1.Api.Connection;
using TorvoTo._1000baseT1.Api.Connection.Ports;
using TorvoTo._1000baseT1.Api.Misc;
using TorvoTo._1000baseT1.Api.ResponseMessages;
using TorvoTo._1000baseT1.PcApp.Models;
using TorvoTo._1000baseT1.PcApp.Models.Contexts;
using TorvoTo.InterfaceDrivers.Kvaser;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts MainViewModel as the main window does: on a thread with a synchronization context,
    /// from the saved settings, which are kept in a temporary folder.
    /// </summary>
    public static class AppStart
    {
        /// <summary>
        /// A static constructor runs before the first use of AppStart, so the settings are
        /// redirected before any test reads them. On Unix, .NET places per-user application data
        /// under XDG_DATA_HOME, so every settings read and save in this process lands in a fresh
        /// temporary folder.
        /// </summary>
        static AppStart()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("settings").FullName);
        }

        /// <summary>
        /// Settings is internal to the app, so it is found by name and its static Default is read
        /// by reflection. Every access yields that same shared instance.
        /// </summary>
        public static ApplicationSettingsBase Settings =>
            (ApplicationSettingsBase)typeof(MainViewModel).Assembly.GetType("TorvoTo._1000baseT1.PcApp.Properties.Settings")!
                .GetProperty("Default")!.GetValue(null)!;

        /// <summary>
        /// From the settings' defaults, whatever another test saved.
        /// </summary>
        public static MainViewModel Fresh()
        {
            // Reset puts every setting back to its default in the store as well as in memory, so
            // what an earlier test saved cannot leak in.
            Settings.Reset();
            return FromSavedSettings();
        }

        public static MainViewModel FromSavedSettings()
        {
            // The base SynchronizationContext sends posted work to the thread pool, which lets the
            // model capture a context without a window's message loop.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            return new MainViewModel();
        }
    }

    /// <summary>
    /// The app connected over USB to the device stand-in, on a socat pty pair: a pty is not a
    /// listed COM port, so it is set as the USB interface's selected connection.
    /// </summary>
    public sealed class UsbApp : IDisposable
    {
        private readonly PtyPair pty = new PtyPair();
        public MediaConverter Device { get; }
        /// <summary>
        /// Field initializers run before the constructor body, so the settings are reset before the
        /// device and the connection are set up.
        /// </summary>
        public MainViewModel Model { get; } = AppStart.Fresh();

        public UsbApp()
        {
            // The device answers on end B of the pty, and the app gets end A.
            Device = MediaConverter.OverUsb(pty.B);
            // If setup fails, the object is never returned, so a caller's using would not dispose
            // it. This block cleans up and rethrows instead.
            try
            {
                Model.Connector.SelectInterface(InterfaceType.USB);
                Model.Connector.SelectedConnectionInterface!.SelectedConnection = new USB(pty.A);
                Model.Connector.Connect();
                // The first reads end with the cable quality.
                Helpers.WaitUntil(() => Model.ConnectionQualityContext.CableReturnLoss != null);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            try
            {
                // RS232 fails on a reply that comes in while its port closes: the timer is
                // stopped, and one more read waits for every reply before its own.
                Model.DeviceStatusUpdateNeeded = false;
                // Only a connected model can send the read, so the wait is skipped otherwise.
                if (Model.Connector.IsConnected)
                {
                    // Cleared first so that the wait below ends only on the new reply, not on a
                    // value left from earlier.
                    Model.RegisterContext.T1000RegisterValue = null;
                    Model.ReadT1000RegisterValue();
                    Helpers.WaitUntil(() => Model.RegisterContext.T1000RegisterValue != null);
                }
            }
            finally
            {
                // The app's port closes before the device's, and the pty closes last, after both
                // ends are released.
                Model.Connector.Disconnect();
                Device.Dispose();
                pty.Dispose();
            }
        }
    }

    /// <summary>
    /// The app's jobs, driven through MainViewModel as its views drive it.
    /// </summary>
    public class AppTests
    {
        [Fact]
        public void SavedSelectionsAreRestoredAtTheNextStart()
        {
            var model = AppStart.Fresh();
            model.Connector.SelectInterface(InterfaceType.CAN);
            var can = Assert.IsType<CANConnectionInterface>(model.Connector.SelectedConnectionInterface);
            // Picks the second CAN channel, so restoring must recover an index other than the
            // default 0.
            can.SelectConnection(can.AvailableConnections[1].PortName);
            can.ArbitrationBaudRate = CanArbitrationBaudRate._250K;
            // Each of these values differs from its default, so a restore that fell back to
            // defaults would fail the checks.
            model.DeviceStatusUpdateNeeded = false;
            model.RegisterContext.T1Device = 3;
            model.RegisterContext.T1RegisterAddress = 0x0834;
            model.RegisterContext.T1000Register = 9;

            model.SavePersistentData();
            // Reload drops the in-memory values and rereads the store, so the new model sees only
            // what was saved.
            AppStart.Settings.Reload();
            var restored = AppStart.FromSavedSettings();

            var restoredCan = Assert.IsType<CANConnectionInterface>(restored.Connector.SelectedConnectionInterface);
            Assert.Equal(can.AvailableConnections[1].PortName, restoredCan.SelectedConnection!.PortName);
            Assert.Equal(CanArbitrationBaudRate._250K, restoredCan.ArbitrationBaudRate);
            Assert.False(restored.DeviceStatusUpdateNeeded);
            Assert.Equal((3, 0x0834, 9), (restored.RegisterContext.T1Device, restored.RegisterContext.T1RegisterAddress, restored.RegisterContext.T1000Register));
            Assert.DoesNotContain(restored.LogMessages, message => message.Error);
        }

        // Over CAN.
        [Fact]
        public void ConnectReadsTheDeviceAndDisconnectResetsTheView()
        {
            var model = AppStart.Fresh();
            model.Connector.SelectInterface(InterfaceType.CAN);
            var can = Assert.IsType<CANConnectionInterface>(model.Connector.SelectedConnectionInterface);
            can.SelectConnection(can.AvailableConnections[1].PortName);
            // Refreshing the list must keep the same selected connection object, as the next two
            // checks require.
            model.RefreshConnections();
            Assert.Equal(KvaserInterfaceFactory.VirtualChannelCount, can.AvailableConnections.Count);
            Assert.Same(can.AvailableConnections[1], can.SelectedConnection);
            // The device takes the first virtual channel, while the app uses the second.
            using var device = MediaConverter.OverCan(new KvaserInterfaceFactory().GetInterfaces().Cast<KvaserCanInterface>().First());
            // Read back as the eight hex digits "00C0FFEE", with the leading zeros kept.
            device.SerialNumber = 0x00C0FFEE;
            // In ConfigurationInForce a nonzero override field wins over the device's own value.
            // The device's own field 1 is 1 (master), and the override 2 makes it report slave.
            device.Override[1] = 2;
            try
            {
                model.Connector.Connect();
                model.Logged($"Connected to port {can.SelectedConnection!.PortName}, with interface CAN");
                Helpers.WaitUntil(() => model.ConnectionQualityContext.CableReturnLoss != null);
                Assert.Equal("00C0FFEE", model.DeviceStatusContext.SerialNumber);
                // Hardware bytes 2 and 3 read as "0203", and software major 1 with minor 0 reads
                // as "1.0". Field 0 is not overridden, so the device's own 2 gives 1000 Mb/s.
                Assert.Equal("0203", model.DeviceStatusContext.HardwareNumber);
                Assert.Equal("1.0", model.DeviceStatusContext.SoftwareNumber);
                Assert.Equal(MasterSlaveSelection.Slave, model.DeviceConfigurationContext.MasterSlaveSelection);
                Assert.Equal(SpeedSelection.Speed1000, model.DeviceConfigurationContext.SpeedSelection);
                Assert.False(model.CanSettingsEnabled);

                model.Connector.Disconnect();
                model.Logged("Disconnected");
                Assert.False(model.Connector.IsConnected);
                // Disconnect resets the shown device data back to empty.
                Assert.Null(model.DeviceStatusContext.SerialNumber);
                Assert.Null(model.ConnectionQualityContext.CableReturnLoss);
                Assert.Equal(MasterSlaveSelection.None, model.DeviceConfigurationContext.MasterSlaveSelection);
            }
            finally
            {
                // Harmless when the test has already disconnected, because Connector.Disconnect
                // returns at once when no port is held.
                model.Connector.Disconnect();
            }
        }

        [Fact]
        public void PeriodicStatusShowsTheLinks()
        {
            using var app = new UsbApp();
            // The default of UpdateDeviceStatus is True, so periodic status reads are on.
            Assert.True(app.Model.DeviceStatusUpdateNeeded);
            app.Device.T1LinkUp = true;
            app.Device.TX100LinkUp = true;
            app.Device.SignalQuality = 12;
            app.Device.InsertionLoss = 3;
            // As a byte, -1 is sent as 0xFF, which the model shows as "Measurement Failed".
            app.Device.ReturnLoss = -1;

            var status = app.Model.DeviceStatusContext;
            var quality = app.Model.ConnectionQualityContext;
            // Waits for a periodic read to pick up the new device state, since the reads made at
            // connect saw the old one.
            Helpers.WaitUntil(() => quality.CableReturnLoss == "Measurement Failed");
            // The device's own speed field is 2, so with the T1 link up, status bit 1 is set and
            // reads 1000 Mb/s. Field 1 is 1, so bit 5 marks it master. Field 2 is not 2, so
            // auto-negotiation shows as off.
            Assert.Equal("1000 Mb/s", status.T1LinkSpeed);
            Assert.True(status.T1LinkUp);
            Assert.True(status.T1IsMaster);
            Assert.False(status.T1AutoNegotiationEnabled);
            // TX100LinkUp sets bit 0 of the second status byte, which reads as 100 Mb/s. TIsMaster
            // was left false.
            Assert.Equal("100 Mb/s", status.T1000LinkSpeed);
            Assert.False(status.T1000IsMaster);
            Assert.Equal("12/16", quality.SignalQuality);
            Assert.Equal("3 dB", quality.CableInsertionLoss);
        }

        [Fact]
        public void ConfigurationOverrideIsWrittenReadBackSavedAndReleased()
        {
            using var app = new UsbApp();
            var configuration = app.Model.DeviceConfigurationContext;
            // With the values below, the override written is speed 1 (100 Mb/s), master/slave 2
            // (slave), 0 for each None, 2 for the enabled packet generator and 2 for user switch
            // on: { 1, 2, 0, 2, 0, 2 }.
            configuration.SpeedSelection = SpeedSelection.Speed100;
            configuration.MasterSlaveSelection = MasterSlaveSelection.Slave;
            configuration.AutoNegotiation = DeviceConfigurationStatus.None;
            configuration.PacketGenerator = DeviceConfigurationStatus.Enabled;
            configuration.LegacyMode = DeviceConfigurationStatus.None;
            configuration.UserSwitch = UserSwitch.On;

            app.Model.WriteDeviceConfiguration();
            // WriteDeviceConfiguration also saves, since SavedOverride changes only on the save
            // request.
            Helpers.WaitUntil(() => app.Device.SavedOverride.SequenceEqual(new byte[] { 1, 2, 0, 2, 0, 2 }));
            // A field left to the device reads back as the device's own setting.
            Helpers.WaitUntil(() => configuration.AutoNegotiation == DeviceConfigurationStatus.Disabled);
            Assert.Equal(SpeedSelection.Speed100, configuration.SpeedSelection);
            Assert.Equal(MasterSlaveSelection.Slave, configuration.MasterSlaveSelection);
            Assert.Equal(DeviceConfigurationStatus.Enabled, configuration.PacketGenerator);
            Assert.Equal(UserSwitch.On, configuration.UserSwitch);

            // Releasing clears the override and saves the cleared one, so every field reads back
            // as the device's own: user switch 1 (off), speed 2 (1000 Mb/s) and master/slave 1
            // (master).
            app.Model.ReleaseDeviceConfiguration();
            Helpers.WaitUntil(() => app.Device.SavedOverride.All(value => value == 0));
            Helpers.WaitUntil(() => configuration.UserSwitch == UserSwitch.Off);
            Assert.Equal(SpeedSelection.Speed1000, configuration.SpeedSelection);
            Assert.Equal(MasterSlaveSelection.Master, configuration.MasterSlaveSelection);
        }

        [Fact]
        public void TestModesReachTheDevice()
        {
            using var app = new UsbApp();
            app.Model.DeviceConfigurationContext.TestMode100 = TestMode100.TestMode4;
            app.Model.DeviceConfigurationContext.TestMode1000 = TestMode1000.TestMode7;

            app.Model.SetTestMode100();
            app.Model.SetTestMode1000();

            Helpers.WaitUntil(() => app.Device.TestMode100 == 4 && app.Device.TestMode1000 == 7);
        }

        [Fact]
        public void CableTestsReportTheirResults()
        {
            using var app = new UsbApp();
            // The T1 completion message carries the result byte, followed by the distance as four
            // little-endian bytes.
            app.Device.T1CableTestResult = (byte)CableTestResult.Short;
            app.Device.T1DistanceToFault = 17;
            // Result codes 0 to 3 for pairs A to D, which read as Normal, Open, Short and Failed.
            new byte[] { 0, 1, 2, 3 }.CopyTo(app.Device.T1000CableTestResults, 0);

            app.Model.DoCableTestT1();
            app.Model.DoCableTestT1000();

            app.Model.Logged("T1 cable test has been finished");
            app.Model.Logged("T1000 cable test has been finished");
            var quality = app.Model.ConnectionQualityContext;
            Assert.Equal(CableTestResult.Short, quality.T1CableTestResult);
            Assert.Equal(17, quality.T1CableTestDistanceToFault);
            Assert.Equal(CableTestResult.Normal, quality.T1000CableTestResultPairA);
            Assert.Equal(CableTestResult.Open, quality.T1000CableTestResultPairB);
            Assert.Equal(CableTestResult.Short, quality.T1000CableTestResultPairC);
            Assert.Equal(CableTestResult.Failed, quality.T1000CableTestResultPairD);
        }

        [Fact]
        public void RegistersAreReadByDeviceAndAddressOrNumber()
        {
            using var app = new UsbApp();
            app.Device.T1Registers[(1, 0x0834)] = 0x1234;
            // The same address on another device, so a lookup that ignored the device would return
            // this value.
            app.Device.T1Registers[(3, 0x0834)] = 0x9999;
            // Register 2 holds 0x141, which is shown padded as "0x0141".
            app.Device.T1000Registers[2] = 0x0141;
            var registers = app.Model.RegisterContext;
            registers.T1Device = 1;
            registers.T1RegisterAddress = 0x0834;
            registers.T1000Register = 2;

            app.Model.ReadT1RegisterValue();
            app.Model.ReadT1000RegisterValue();

            Helpers.WaitUntil(() => registers.T1RegisterValue != null && registers.T1000RegisterValue != null);
            Assert.Equal("0x1234", registers.T1RegisterValue);
            Assert.Equal("0x0141", registers.T1000RegisterValue);
        }

        [Fact]
        public void CanChannelIsConfiguredStartedStoppedSavedLoadedAndReset()
        {
            using var app = new UsbApp();
            // Every value below differs from the channel defaults, so the load at the end proves
            // that the saved copy held them.
            var channel = app.Model.CanChannelContext;
            channel.Protocol = CanProtocolType.ISOCANFD;
            channel.AutoStart = true;
            channel.SilentMode = true;
            channel.ArbitrationSamplePoint = SamplePoint._80;
            channel.ArbitrationBaudRate = CanArbitrationBaudRate._250K;
            channel.ArbitrationSJW = 4;
            channel.DataSamplePoint = SamplePoint._75;
            channel.DataBaudRate = CanDataBaudRate._5M;
            channel.DataSJW = 2;
            channel.RXEcho = true;
            channel.TXEcho = true;

            app.Model.SetDeviceCanConfiguration();
            // Saving after configuring makes the saved copy hold these values, echo flags
            // included.
            app.Model.SaveCanConfigurationToEEPROM();
            app.Model.Logged("CAN Configuration saved");
            app.Model.StartCanChannel();
            Helpers.WaitUntil(() => channel.ChannelRunning);
            Assert.True(app.Device.CanRunning);
            app.Model.StopCanChannel();
            Helpers.WaitUntil(() => !channel.ChannelRunning);
            Assert.False(app.Device.CanRunning);

            app.Model.RestoreDefaultCanConfiguration();
            // Defaults turn TX echo off, so its change shows that the read-back after the reset
            // has arrived.
            Helpers.WaitUntil(() => !channel.TXEcho);
            Assert.Equal(CanProtocolType.CAN20, channel.Protocol);
            Assert.Equal(CanArbitrationBaudRate._500K, channel.ArbitrationBaudRate);

            app.Model.LoadCanConfigurationFromEEPROM();
            // TX echo coming back on shows that the loaded configuration's read-back has arrived.
            Helpers.WaitUntil(() => channel.TXEcho);
            Assert.Equal(CanProtocolType.ISOCANFD, channel.Protocol);
            Assert.True(channel.AutoStart);
            Assert.True(channel.SilentMode);
            Assert.Equal(SamplePoint._80, channel.ArbitrationSamplePoint);
            Assert.Equal(CanArbitrationBaudRate._250K, channel.ArbitrationBaudRate);
            Assert.Equal(4, channel.ArbitrationSJW);
            Assert.Equal(SamplePoint._75, channel.DataSamplePoint);
            Assert.Equal(CanDataBaudRate._5M, channel.DataBaudRate);
            Assert.Equal(2, channel.DataSJW);
            Assert.True(channel.RXEcho);
        }

        [Fact]
        public void TransmittedReceivedAndErrorFramesAreListed()
        {
            using var app = new UsbApp();
            app.Model.CanChannelContext.Protocol = CanProtocolType.ISOCANFD;
            // Both echoes must be on: the device reports a transmitted frame only with TX echo,
            // and a frame from another node only with RX echo.
            app.Model.CanChannelContext.TXEcho = true;
            app.Model.CanChannelContext.RXEcho = true;
            app.Model.SetDeviceCanConfiguration();
            app.Model.StartCanChannel();
            Helpers.WaitUntil(() => app.Model.CanChannelContext.ChannelRunning);
            var frame = app.Model.CanFrameToTransmitContext;
            frame.TXProtocol = CanProtocolType.ISOCANFD;
            frame.TxFrameIdType = CANFrameIdType.ExtendedID;
            frame.CanID = 0x1ABCDEF0;
            frame.BRS = true;
            // DLC 12 needs CAN FD. Bytes 0 and 11, the first and the last, are set so the listed
            // data shows both ends.
            frame.DLC = 12;
            frame.FrameToTransmitData[0].Byte = 0xA5;
            frame.FrameToTransmitData[11].Byte = 0x3C;
            var frames = app.Model.ReceivedCanFrameMessages;

            app.Model.TransmitCanFrame();
            // Each wait makes the frames arrive in order, so the indexes below are fixed.
            Helpers.WaitUntil(() => frames.Count == 1);
            app.Device.SignalErrorFrame((byte)CANErrorType.AckError);
            Helpers.WaitUntil(() => frames.Count == 2);
            app.Device.SignalReceivedFrame(0x123, false, 1, 2, 3);
            Helpers.WaitUntil(() => frames.Count == 3);

            Assert.Equal(("1ABCDEF0", "Tx", 12, "BRS,FDF"), (frames[0].Id, frames[0].Direction, (int)frames[0].DLC, frames[0].Flags));
            // Each byte is listed as two hex digits and a space, including a trailing one.
            Assert.Equal("A5 00 00 00 00 00 00 00 00 00 00 3C ", frames[0].Data);
            Assert.Equal("Error frame: AckError", frames[1].Data);
            // A standard ID of 0x123 with three data bytes, and a received frame carries no flags.
            Assert.Equal(("123", "Rx", 3, "01 02 03 ", ""), (frames[2].Id, frames[2].Direction, (int)frames[2].DLC, frames[2].Data, frames[2].Flags));
        }

        [Fact]
        public void DeviceErrorsAreLoggedAndAStoppedChannelIsStarted()
        {
            using var app = new UsbApp();
            var channel = app.Model.CanChannelContext;

            // The device answers a send on a stopped channel with a general error, after which the
            // model starts the channel.
            app.Model.TransmitCanFrame();
            Assert.True(app.Model.Logged("The CAN channel is not running.").Error);
            Helpers.WaitUntil(() => channel.ChannelRunning);
            Assert.True(app.Device.CanRunning);

            app.Model.StartCanChannel();
            // The device refuses a second start with the other general error.
            Assert.True(app.Model.Logged("The CAN channel is already running.").Error);

            // A channel that runs though the view says it does not is only marked running.
            channel.ChannelRunning = false;
            app.Model.StartCanChannel();
            app.Model.StopCanChannel();
            app.Model.Logged("CAN Channel stopped");
            // Only the earlier refused start may have logged this text; the start made with the
            // view flag cleared must not log it again.
            Assert.Single(app.Model.LogMessages, message => message.Message == "The CAN channel is already running.");
        }

        [Fact]
        public void FrameToTransmitRules()
        {
            // DLC 3 with bytes 1 and 3. Shrinking to 2 drops the third byte, and growing to 4 adds
            // zeros, giving { 1, 0, 0, 0 }.
            var frame = new CanFrameToTransmitContext { DLC = 3 };
            frame.FrameToTransmitData[0].Byte = 1;
            frame.FrameToTransmitData[2].Byte = 3;
            frame.DLC = 2;
            frame.DLC = 4;
            Assert.Equal(new byte[] { 1, 0, 0, 0 }, frame.FrameToTransmitData.Select(x => x.Byte));

            // Standard IDs have 11 bits (2047 at most) and extended ones 29 bits. Classic CAN
            // carries at most 8 data bytes, CAN FD 64.
            Assert.Equal(2047, frame.TxMaxCanID);
            Assert.Equal(8, frame.TxMaxDLC);
            frame.TxFrameIdType = CANFrameIdType.ExtendedID;
            Assert.Equal(0x1FFFFFFF, frame.TxMaxCanID);

            frame.RTR = true;
            frame.BRS = true;
            // A remote frame has no data, so data entry is off while RTR is set on classic CAN.
            Assert.False(frame.TxDataIsEnabled);
            var classic = frame.CreateCanSendMessageRequest(CanChannelID.CAN0);
            Assert.True(classic.RTR);
            Assert.False(classic.BRS);
            // Classic CAN keeps RTR and drops BRS, which only CAN FD knows.
            Assert.False(classic.FDF);
            Assert.True(classic.ExtendedIDUsed);

            frame.TXProtocol = CanProtocolType.ISOCANFD;
            Assert.True(frame.TxDataIsEnabled);
            Assert.Equal(64, frame.TxMaxDLC);
            var fd = frame.CreateCanSendMessageRequest(CanChannelID.CAN0);
            // CAN FD has no remote frames, so RTR is dropped while BRS and FDF are set.
            Assert.False(fd.RTR);
            Assert.True(fd.BRS);
            Assert.True(fd.FDF);
        }

        [Fact]
        public void QualityAndStatusRules()
        {
            var quality = new ConnectionQualityContext();
            // 0xFF in a loss byte means the measurement failed; any other value shows in dB.
            quality.ApplyResponse(ResponseMessage.Create(MessageID.CableQualityIndicator, new byte[] { 0xFF, 20 }));
            Assert.Equal("Measurement Failed", quality.CableInsertionLoss);
            Assert.Equal("20 dB", quality.CableReturnLoss);

            var status = new DeviceStatusContext();
            status.ApplyResponse(ResponseMessage.Create(MessageID.ReadStatus, new byte[] { 0b11, 0b11 }));
            // Both speed bits set read as 1000 Mb/s, only bit 0 as 100 Mb/s, and no bit as an
            // empty speed with the link down.
            Assert.Equal("1000 Mb/s", status.T1LinkSpeed);
            Assert.Equal("1000 Mb/s", status.T1000LinkSpeed);
            status.ApplyResponse(ResponseMessage.Create(MessageID.ReadStatus, new byte[] { 0b01, 0b00 }));
            Assert.Equal("100 Mb/s", status.T1LinkSpeed);
            Assert.Equal(string.Empty, status.T1000LinkSpeed);
            Assert.False(status.T1000LinkUp);
        }
    }
}
