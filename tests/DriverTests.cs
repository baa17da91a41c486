/*
 * Tests the RS232 and CAN drivers, the bootloader flashing flow, the MSF package and device-info
 * rules, reply status parsing and the connection picker against live endpoints. RS232 runs over a
 * PtyPair, with a SerialPort on one end acting as the device. CAN tests use Kvaser channel 0 for
 * the driver under test and channel 1 for its peer or a Bootloader, so every test releases both
 * ends in finally or using blocks before the next one opens them. Flash tests build an encrypted
 * JSON package with Package and check the outcome through the lines and flags the Bootloader
 * records.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using Device;
using Driver;
using Newtonsoft.Json;
using CanFDInterfaceConfig = TorvoTo.InterfaceDrivers.Common.CanFDInterfaceConfig;
using TorvoTo.InterfaceDrivers.Kvaser;
using Xunit;

namespace Tests
{
    public class DriverTests
    {
        /// <summary>
        /// ElementAt throws if the factory lists fewer than id + 1 interfaces; the tests need at
        /// least channels 0 and 1.
        /// </summary>
        private static KvaserCanInterface Channel(int id) =>
            new KvaserInterfaceFactory().GetInterfaces().Cast<KvaserCanInterface>().ElementAt(id);

        // 0x02, the ID, the length (1 or 2 bytes), the data, the checksum (the sum of ID,
        // length and data bytes), 0x03; the same frame sent back is read as a reply, also when it
        // comes a byte at a time for longer than 500 ms, and a frame whose checksum does not
        // match is dropped.
        [Theory]
        [InlineData(true, new byte[] { 0x02, 0x34, 4, 0, 1, 2, 0x02, 0x03, 0x40, 0x03 })]
        [InlineData(false, new byte[] { 0x02, 0x34, 4, 1, 2, 0x02, 0x03, 0x40, 0x03 })]
        public void RS232FramesACommandAndReadsTheReply(bool isLengthTwoBytes, byte[] frame)
        {
            using var pty = new PtyPair();
            using var device = new SerialPort(pty.B) { ReadTimeout = 5000 };
            device.Open();
            // Checksum for both rows: 0x34 + 4 + 1 + 2 + 2 + 3 = 0x40 (the second length byte, 0,
            // adds nothing).
            var port = new RS232(pty.A) { IsLengthTwoBytes = isLengthTwoBytes };
            var received = new BlockingCollection<DataEventArgs>();
            port.ResponseReceived += (_, e) => received.Add(e);
            port.Connect(BaudRate.RS232_115200);

            // The payload holds 0x02 and 0x03, the same values as the start and end bytes, and the
            // expected frame carries them unchanged, so the reader has to rely on the length
            // rather than scan for 0x03.
            port.SendCommand(MessageID.READ_CHANNEL_CONFIG, new byte[] { 1, 2, 0x02, 0x03 });
            var sent = new byte[frame.Length];
            // Read may return fewer bytes than asked, so it loops until the whole frame is in.
            for (int read = 0; read < sent.Length;)
            {
                read += device.Read(sent, read, sent.Length - read);
            }
            byte[] corrupted = (byte[])frame.Clone();
            // Index 4 is a data byte in both layouts, so the corrupted frame's checksum no longer
            // sums to 0x40.
            corrupted[4] ^= 0xF0;
            device.Write(corrupted, 0, corrupted.Length);
            // Ten bytes at 100 ms each take about a second, well past 500 ms, so the reply must
            // survive a slow trickle.
            foreach (byte b in frame)
            {
                Thread.Sleep(100);
                device.Write(new[] { b }, 0, 1);
            }

            Assert.Equal(frame, sent);
            // Only the intact frame should raise an event; the corrupted one comes first and must
            // not produce one.
            var e = received.Next();
            Assert.Equal(MessageID.READ_CHANNEL_CONFIG, e.ID);
            Assert.Equal(new byte[] { 1, 2, 0x02, 0x03 }, e.Data);
            port.Disconnect();
            Assert.False(port.IsConnected);
        }

        [Fact]
        public void CanCommandArrivesAsResponseAtSwappedIds()
        {
            // Each side transmits on the ID the other listens to, so pc's 0x123 is device's
            // receive ID.
            var pc = new CAN(Channel(0)) { TxIdOverride = 0x123, RxIdOverride = 0x321 };
            var device = new CAN(Channel(1)) { TxIdOverride = 0x321, RxIdOverride = 0x123 };
            var responses = new BlockingCollection<DataEventArgs>();
            var data = new BlockingCollection<DataEventArgs>();
            device.ResponseReceived += (_, e) => responses.Add(e);
            device.DataReceived += (_, e) => data.Add(e);
            try
            {
                pc.Connect(BaudRate.CAN_500K);
                device.Connect(BaudRate.CAN_500K);
                Assert.True(pc.IsConnected);

                pc.SendCommand(MessageID.READ_SN, new byte[] { 7, 8 });
                var response = responses.Next();
                Assert.Equal(MessageID.READ_SN, response.ID);
                Assert.Equal(new byte[] { 7, 8 }, response.Data);
                // FrameID reports the CAN ID the frame arrived on, here device's receive ID.
                Assert.Equal(0x123, response.FrameID);

                // 0x456 is not the receive ID, so the frame goes to DataReceived rather than
                // ResponseReceived.
                pc.SendData(0x456, new byte[] { 9 });
                var other = data.Next();
                Assert.Equal(0x456, other.FrameID);
                Assert.Equal(new byte[] { 9 }, other.Data);
                // A zero-length payload is still delivered as an event.
                pc.SendData(0x456, new byte[0]);
                Assert.Empty(data.Next().Data);

                var frames = new BlockingCollection<DataEventArgs>();
                // Once FrameReceivedOverride has a handler, every frame goes there, and the later
                // checks show ResponseReceived and DataReceived stay silent.
                device.FrameReceivedOverride += (_, e) => frames.Add(e);
                pc.SendCommand(MessageID.READ_HW_INFO);
                pc.SendData(0x456, new byte[] { 10 });
                // A command sent without data shows up as one byte, the message ID; with READ_SN,
                // response.Data above did not include that byte.
                Assert.Equal(new byte[] { (byte)MessageID.READ_HW_INFO }, frames.Next().Data);
                Assert.Equal(new byte[] { 10 }, frames.Next().Data);
                Assert.Empty(responses);
                Assert.Empty(data);
            }
            finally
            {
                // Both channels are closed here even when an assertion fails, so later tests can
                // open them again.
                pc.Disconnect();
                device.Disconnect();
            }
            Assert.False(pc.IsConnected);
        }

        /// <summary>
        /// Serializes the package fields to JSON and encrypts them with RijndealHelper, the form
        /// MSF.Parse reads; with no hex arguments HEX is an empty array.
        /// </summary>
        private static string Package(string hwVersionId, string productId, string variantId, params string[] hex) =>
            RijndealHelper.Encrypt(JsonConvert.SerializeObject(new
            {
                Product = new { Id = productId, Name = "Converter" },
                HwVersion = new { Id = hwVersionId, Name = "v2.3" },
                Variant = new { Id = variantId, Name = "Standard" },
                FWV1 = "1",
                FWV2 = "4",
                HEX = hex
            }));

        private static readonly string[] Firmware =
        {
            ":020000040800F2",
            ":10000000000102030405060708090A0B0C0D0E0F78",
            ":00000001FF"
        };

        /// <summary>
        /// These values match Package("515", "20", "10"): 515 = 2 × 256 + 3, which corresponds to
        /// HwVersionMajor 2 and HwVersionMinor 3.
        /// </summary>
        private static Bootloader NewBootloader() => new Bootloader(Channel(1))
        {
            DeviceId = 5,
            VariantId = 10,
            ProductId = 20,
            SerialNumber = "00012345",
            HwVersionMajor = 2,
            HwVersionMinor = 3,
            FirmwareMajor = 1,
            FirmwareMinor = 2
        };

        [Fact]
        public void AttemptFlashUploadsEveryLineToAMatchingDevice()
        {
            using var bootloader = NewBootloader();
            var can = new CAN(Channel(0));
            var progress = new List<(int, int)>();
            var msf = MSF.Parse(Package("515", "20", "10", Firmware));
            try
            {
                can.Connect(BaudRate.CAN_500K);

                // The progress callback receives (lines done, total lines) once per uploaded line.
                string result = can.AttemptFlash(5, msf, (done, all) => progress.Add((done, all)));

                Assert.Null(result);
                Assert.True(bootloader.BootDelayed);
                Assert.Equal(Firmware, bootloader.HexLines);
                Assert.Equal(new[] { (1, 3), (2, 3), (3, 3) }, progress);
                // AttemptFlash closes the connection and clears TxIdOverride when it finishes, so
                // the finally Disconnect runs on an already closed port.
                Assert.False(can.IsConnected);
                Assert.Null(can.TxIdOverride);
            }
            finally
            {
                can.Disconnect();
            }
        }

        /// <summary>
        /// Each row changes exactly one field, so exactly one check fails; the message comes back
        /// as the return value, not as an exception.
        /// </summary>
        [Theory]
        [InlineData("516", "20", "10", "HW version doesn't match!")]
        [InlineData("515", "21", "10", "Product ID doesn't match!")]
        [InlineData("515", "20", "11", "Variant ID doesn't match!")]
        public void AttemptFlashRefusesAMismatchingDevice(string hw, string product, string variant, string message)
        {
            using var bootloader = NewBootloader();
            var can = new CAN(Channel(0));
            try
            {
                can.Connect(BaudRate.CAN_500K);

                string result = can.AttemptFlash(null, MSF.Parse(Package(hw, product, variant, Firmware)), null);

                Assert.Equal(message, result);
                Assert.False(bootloader.BootDelayed);
                // A mismatch is caught before the boot delay and before any line is sent.
                Assert.Empty(bootloader.HexLines);
            }
            finally
            {
                can.Disconnect();
            }
        }

        [Fact]
        public void AttemptFlashThrowsAtALineTheDeviceRefuses()
        {
            using var bootloader = NewBootloader();
            var can = new CAN(Channel(0));
            // Only the last two characters differ from Firmware[1], so the device refuses that
            // record.
            string[] firmware = { Firmware[0], ":10000000000102030405060708090A0B0C0D0E0F00", Firmware[2] };
            try
            {
                can.Connect(BaudRate.CAN_500K);

                var exception = Assert.Throws<ResponseException>(() => can.AttemptFlash(null, MSF.Parse(Package("515", "20", "10", firmware)), null));

                Assert.Equal(StatusCode.E1, exception.StatusCode);
                // The refused line is recorded as well, and nothing after it is sent.
                Assert.Equal(firmware.Take(2), bootloader.HexLines);
                // Even when AttemptFlash throws, it leaves the port closed and TxIdOverride
                // cleared.
                Assert.False(can.IsConnected);
                Assert.Null(can.TxIdOverride);
            }
            finally
            {
                can.Disconnect();
            }
        }

        // The rules that flashing does not reach.
        [Fact]
        public void MsfPackageRules()
        {
            var msf = MSF.Parse(Package("515", "20", "10", Firmware));
            Assert.True(msf.Loaded);
            Assert.Equal("1.4", msf.FirmwareVersion);
            // Variant 10 and product 20 become four hex digits each, 0x000A then 0x0014.
            Assert.Equal("000A0014", msf.GetConfiguration());
            Assert.Equal("00020003", msf.GetHwVersion());

            // A package with no HEX lines parses but does not count as loaded.
            Assert.False(MSF.Parse(Package("515", "20", "10")).Loaded);
            // Without FWV2 there is no version string.
            Assert.Null(new MSF { FWV1 = "1" }.FirmwareVersion);
        }

        [Fact]
        public void DeviceInfoRules()
        {
            var info = new DeviceInfo { SerialNumber = "00012345" };
            info.SetConfiguration("000A0014");
            info.SetHwVersion("00020003");
            info.SetFirmwareVersion("0A0B");
            // "0A0B" turns into 10.11, one byte per part; the three-character "123" is ignored and
            // the version stays 10.11.
            info.SetFirmwareVersion("123");
            Assert.Equal("10.11", info.FirmwareVersion);
            Assert.False(info.FirstFlash);

            Assert.True(info.CheckFwVersion(MSF.Parse(Package("515", "20", "10", Firmware))));
            Assert.False(info.CheckFwVersion(MSF.Parse(Package("515", "21", "10", Firmware))));
            // An MSF with no configuration passes the check.
            Assert.True(info.CheckFwVersion(new MSF()));
            info.SerialNumber = "FFFFFFFF";
            // With serial number FFFFFFFF the check passes even though the product ID differs.
            Assert.True(info.CheckFwVersion(MSF.Parse(Package("515", "21", "10", Firmware))));
            info.SetHwVersion("00FF00FF");
            // FirstFlash follows the hardware version, turning true once it is set to "00FF00FF".
            Assert.True(info.FirstFlash);
        }

        [Theory]
        [InlineData("OK\r\n", null)]
        [InlineData("E1\r\n", StatusCode.E1)]
        [InlineData("XY\r\n", StatusCode.Unknown)]
        [InlineData("12\r\n", StatusCode.Unknown)]
        public void ResponseExceptionCheck(string reply, StatusCode? expected)
        {
            // Record.Exception returns null when Check throws nothing.
            var exception = Record.Exception(() => ResponseException.Check(reply));
            if (expected == null)
            {
                Assert.Null(exception);
            }
            else
            {
                // Any other exception type, or a ResponseException with a different code, fails
                // the row.
                Assert.Equal(expected, Assert.IsType<ResponseException>(exception).StatusCode);
            }
        }

        [Fact]
        public void ConnectorListsRatesAndChannelsAndConnects()
        {
            var connector = new Connector { SelectedInterface = InterfaceType.RS232 };
            // The order is part of the contract: 57600 comes last, after 921600.
            Assert.Equal(new[] { "19200", "115200", "230400", "460800", "921600", "57600" },
                connector.AvailableBaudRate.Select(x => x.Key));
            connector.SelectedInterface = InterfaceType.CAN;
            Assert.Equal(new[] { BaudRate.CAN_125K, BaudRate.CAN_250K, BaudRate.CAN_500K, BaudRate.CAN_1M },
                connector.AvailableBaudRate.Select(x => x.Value));

            var channels = connector.AvailableConnections;
            // Only virtual channels are listed, so the test runs without hardware.
            Assert.Equal(KvaserInterfaceFactory.VirtualChannelCount, channels.Count);
            Assert.All(channels, c => Assert.Contains("Virtual", c.PortName));
            // The first listed channel is selected by default.
            Assert.Same(channels[0], connector.SelectedConnection);
            Assert.True(connector.Available);

            connector.BaudRate = BaudRate.CAN_250K;
            try
            {
                connector.Connect();
                var connected = connector.SelectedConnection;
                // Connecting keeps the same list size and the same selected object.
                Assert.Equal(channels.Count, connector.AvailableConnections.Count);
                Assert.Same(connected, connector.SelectedConnection);
                Assert.True(connector.IsConnected);
                connector.Disconnect();
                Assert.False(connected.IsConnected);

                connector.IsCanFD = true;
                connector.FDBaudRate = 2_000_000;
                connector.Connect();
                Assert.True(connector.IsConnected);
                // Reads CAN's private port field by reflection, because the applied CAN FD
                // configuration is only visible on the channel.
                var channel = (KvaserCanInterface)typeof(CAN).GetField("port", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(connector.SelectedConnection);
                var configuration = Assert.IsType<CanFDInterfaceConfig>(channel.Configuration);
                // The nominal rate comes from BaudRate (CAN_250K) and the data-phase rate from
                // FDBaudRate.
                Assert.Equal((250_000, 2_000_000), (configuration.BaudRate, configuration.DataPhaseBaudRate));
            }
            finally
            {
                connector.Disconnect();
            }
            Assert.False(connector.IsConnected);

            connector.BaudRate = null;
            // Setting BaudRate to null falls back to CAN_500K.
            Assert.Equal(BaudRate.CAN_500K, connector.BaudRate);
        }
    }
}
