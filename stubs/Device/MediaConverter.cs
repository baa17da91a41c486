// Stand-in for the 1000BASE-T1 media converter: it serves the device end of a Driver port (USB or
// CAN) and answers every request of the PC tool from its own state, decoding and encoding the
// bytes itself; it sends the device's own messages where a request causes them.
using System;
using System.Collections.Generic;
using System.Linq;
using Driver;
using TorvoTo.InterfaceDrivers.Kvaser;

namespace Device
{
    public class MediaConverter : IDisposable
    {
        private enum Message : byte
        {
            ReadSerialNumber = 0x11,
            ReadHardwareInfo = 0x12,
            ReadSoftwareInfo = 0x13,
            ReadStatus = 0x20,
            ReadSignalQuality = 0x21,
            ReadCableQuality = 0x22,
            ReadConfiguration = 0x30,
            WriteConfiguration = 0x31,
            SaveConfiguration = 0x32,
            ConfigurationOverride = 0x33,
            TestMode100 = 0x40,
            TestMode1000 = 0x41,
            CableTestT1 = 0x50,
            CableTestT1000 = 0x51,
            CableTestT1Done = 0x52,
            CableTestT1000Done = 0x53,
            ReadT1Register = 0x60,
            ReadT1000Register = 0x61,
            CanConfigure = 0x70,
            CanConfigureEcho = 0x71,
            CanReadConfiguration = 0x72,
            CanSave = 0x73,
            CanLoad = 0x74,
            CanDefaults = 0x75,
            CanStart = 0x76,
            CanStop = 0x77,
            CanSend = 0x78,
            CanFrameStandard = 0x79,
            CanFrameExtended = 0x7A,
            CanErrorFrame = 0x7B,
            GeneralError = 0xFF
        }

        public const byte UnknownRequest = 1;
        public const byte ChannelAlreadyRunning = 2;
        public const byte ChannelNotRunning = 3;

        /// <summary>
        /// The settings of the CAN channel, with rates in kbit/s and sample points in percent.
        /// </summary>
        public class CanChannelSettings
        {
            public byte Protocol { get; set; }
            public bool AutoStart { get; set; }
            public bool SilentMode { get; set; }
            public byte ArbitrationSamplePoint { get; set; } = 85;
            public ushort ArbitrationKbit { get; set; } = 500;
            public byte ArbitrationSJW { get; set; } = 1;
            public byte DataSamplePoint { get; set; } = 85;
            public ushort DataKbit { get; set; } = 2000;
            public byte DataSJW { get; set; } = 1;
            public bool RxEcho { get; set; }
            public bool TxEcho { get; set; }

            public CanChannelSettings Copy() => (CanChannelSettings)MemberwiseClone();
        }

        private readonly IPort port;

        public uint SerialNumber { get; set; } = 0xFFFFFFFF;
        public byte[] HardwareVersion { get; set; } = { 0x02, 0x03 };
        public byte SoftwareMajor { get; set; } = 1;
        public byte SoftwareMinor { get; set; }

        /// <summary>
        /// The device's own configuration: byte 0 speed (1 100 Mb/s, 2 1000 Mb/s), 1 master/slave
        /// (1 master, 2 slave), 2 auto-negotiation, 3 packet generator, 4 legacy mode (1 disabled,
        /// 2 enabled), 5 user switch (1 off, 2 on).
        /// </summary>
        public byte[] Configuration { get; } = { 2, 1, 1, 1, 1, 1 };
        /// <summary>
        /// The written override; 0 in a field leaves the device's own setting in force.
        /// </summary>
        public byte[] Override { get; } = new byte[6];
        public byte[] SavedOverride { get; } = new byte[6];
        public byte[] ConfigurationInForce => Configuration.Select((value, i) => Override[i] != 0 ? Override[i] : value).ToArray();

        public bool T1LinkUp { get; set; }
        public bool T1InversedPolarity { get; set; }
        public bool TLinkUp { get; set; }
        public bool TX100LinkUp { get; set; }
        public bool TIsMaster { get; set; }
        public byte SignalQuality { get; set; }
        public sbyte InsertionLoss { get; set; }
        public sbyte ReturnLoss { get; set; }
        public byte TestMode100 { get; set; }
        public byte TestMode1000 { get; set; }
        public byte T1CableTestResult { get; set; }
        public uint T1DistanceToFault { get; set; }
        public byte[] T1000CableTestResults { get; } = new byte[4];
        public Dictionary<(byte Device, ushort Address), ushort> T1Registers { get; } = new Dictionary<(byte, ushort), ushort>();
        public ushort[] T1000Registers { get; } = new ushort[32];

        public CanChannelSettings CanChannel { get; private set; } = new CanChannelSettings();
        public CanChannelSettings SavedCanChannel { get; private set; } = new CanChannelSettings();
        public bool CanRunning { get; private set; }

        public MediaConverter(IPort port)
        {
            this.port = port;
            port.ResponseReceived += (_, e) => Answer((Message)e.ID, e.Data);
        }

        /// <summary>
        /// The device on the other end of a serial port: two length bytes in a frame.
        /// </summary>
        public static MediaConverter OverUsb(string portName)
        {
            var usb = new RS232(portName) { IsLengthTwoBytes = true };
            usb.Connect(BaudRate.RS232_115200);
            return new MediaConverter(usb);
        }

        /// <summary>
        /// The device on a CAN channel: it hears the PC on 0x123 and answers on 0x321.
        /// </summary>
        public static MediaConverter OverCan(KvaserCanInterface channel)
        {
            var can = new CAN(channel) { TxIdOverride = 0x321, RxIdOverride = 0x123 };
            can.Connect(BaudRate.CAN_500K);
            return new MediaConverter(can);
        }

        /// <summary>
        /// An error frame on the device's CAN bus, reported while the channel runs.
        /// </summary>
        public void SignalErrorFrame(byte errorType)
        {
            if (CanRunning)
            {
                Send(Message.CanErrorFrame, 0, errorType);
            }
        }

        /// <summary>
        /// A frame that another node sends on the device's CAN bus, reported while the channel
        /// runs with RX echo on: the channel, flags 0, the CAN ID in 2 or 4 bytes, the data.
        /// </summary>
        public void SignalReceivedFrame(uint canId, bool extended, params byte[] data)
        {
            if (CanRunning && CanChannel.RxEcho)
            {
                byte[] id = extended ? BitConverter.GetBytes(canId) : BitConverter.GetBytes((ushort)canId);
                Send(extended ? Message.CanFrameExtended : Message.CanFrameStandard, new byte[] { 0, 0 }.Concat(id).Concat(data).ToArray());
            }
        }

        private void Send(Message id, params byte[] payload)
        {
            port.SendCommand((MessageID)id, payload);
        }

        private void Answer(Message id, byte[] data)
        {
            switch (id)
            {
                case Message.ReadSerialNumber:
                    Send(id, BitConverter.GetBytes(SerialNumber));
                    break;
                case Message.ReadHardwareInfo:
                    Send(id, HardwareVersion);
                    break;
                case Message.ReadSoftwareInfo:
                    Send(id, SoftwareMajor, SoftwareMinor);
                    break;
                case Message.ReadStatus:
                    Send(id, T1Status(), (byte)((TX100LinkUp ? 1 : 0) | (TLinkUp ? 2 : 0) | (TIsMaster ? 4 : 0)));
                    break;
                case Message.ReadSignalQuality:
                    Send(id, SignalQuality);
                    break;
                case Message.ReadCableQuality:
                    Send(id, (byte)InsertionLoss, (byte)ReturnLoss);
                    break;
                case Message.ReadConfiguration:
                    Send(id, ConfigurationInForce);
                    break;
                case Message.WriteConfiguration:
                    Array.Copy(data, Override, Override.Length);
                    Send(Message.ConfigurationOverride);
                    break;
                case Message.SaveConfiguration:
                    Override.CopyTo(SavedOverride, 0);
                    Send(id);
                    break;
                case Message.TestMode100:
                    TestMode100 = data[0];
                    Send(id);
                    break;
                case Message.TestMode1000:
                    TestMode1000 = data[0];
                    Send(id);
                    break;
                case Message.CableTestT1:
                    Send(id);
                    Send(Message.CableTestT1Done, BitConverter.GetBytes(T1DistanceToFault).Prepend(T1CableTestResult).ToArray());
                    break;
                case Message.CableTestT1000:
                    Send(id);
                    Send(Message.CableTestT1000Done, T1000CableTestResults);
                    break;
                case Message.ReadT1Register:
                    Send(id, BitConverter.GetBytes(T1Registers.GetValueOrDefault((data[0], BitConverter.ToUInt16(data, 1)))));
                    break;
                case Message.ReadT1000Register:
                    // A PHY has 32 registers: the number has five bits.
                    Send(id, BitConverter.GetBytes(T1000Registers[data[0] & 0x1F]));
                    break;
                default:
                    AnswerCan(id, data);
                    break;
            }
        }

        /// <summary>
        /// Bit 0 100 Mb/s link up, 1 1000 Mb/s link up, 2 auto-negotiation enabled, 3
        /// auto-negotiation done, 4 inversed polarity, 5 master, 6 packet generator, 7 legacy mode.
        /// </summary>
        private byte T1Status()
        {
            byte[] configuration = ConfigurationInForce;
            bool autoNegotiation = configuration[2] == 2;
            return (byte)((T1LinkUp && configuration[0] == 1 ? 1 : 0)
                | (T1LinkUp && configuration[0] == 2 ? 2 : 0)
                | (autoNegotiation ? 4 : 0)
                | (autoNegotiation && T1LinkUp ? 8 : 0)
                | (T1InversedPolarity ? 16 : 0)
                | (configuration[1] == 1 ? 32 : 0)
                | (configuration[3] == 2 ? 64 : 0)
                | (configuration[4] == 2 ? 128 : 0));
        }

        private void AnswerCan(Message id, byte[] data)
        {
            switch (id)
            {
                case Message.CanConfigure:
                    CanChannel.Protocol = data[1];
                    CanChannel.AutoStart = (data[2] & 2) != 0;
                    CanChannel.SilentMode = (data[2] & 4) != 0;
                    CanChannel.ArbitrationSamplePoint = data[3];
                    CanChannel.ArbitrationKbit = BitConverter.ToUInt16(data, 4);
                    CanChannel.ArbitrationSJW = data[6];
                    CanChannel.DataSamplePoint = data[7];
                    CanChannel.DataKbit = BitConverter.ToUInt16(data, 8);
                    CanChannel.DataSJW = data[10];
                    if ((data[2] & 1) != 0)
                    {
                        SavedCanChannel = CanChannel.Copy();
                    }
                    Send(id);
                    break;
                case Message.CanConfigureEcho:
                    CanChannel.TxEcho = (data[0] & 1) != 0;
                    CanChannel.RxEcho = (data[0] & 2) != 0;
                    Send(id);
                    break;
                case Message.CanReadConfiguration:
                    var c = CanChannel;
                    byte flags = (byte)((c.AutoStart ? 1 : 0) | (c.SilentMode ? 2 : 0) | (c.RxEcho ? 4 : 0) | (c.TxEcho ? 8 : 0));
                    Send(id, new byte[] { data[0], c.Protocol, flags, c.ArbitrationSamplePoint }
                        .Concat(BitConverter.GetBytes(c.ArbitrationKbit))
                        .Append(c.ArbitrationSJW).Append(c.DataSamplePoint)
                        .Concat(BitConverter.GetBytes(c.DataKbit))
                        .Append(c.DataSJW).ToArray());
                    break;
                case Message.CanSave:
                    SavedCanChannel = CanChannel.Copy();
                    Send(id);
                    break;
                case Message.CanLoad:
                    CanChannel = SavedCanChannel.Copy();
                    Send(id);
                    break;
                case Message.CanDefaults:
                    CanChannel = new CanChannelSettings();
                    Send(id);
                    break;
                case Message.CanStart:
                    if (CanRunning)
                    {
                        Send(Message.GeneralError, ChannelAlreadyRunning);
                        break;
                    }
                    CanRunning = true;
                    Send(id);
                    break;
                case Message.CanStop:
                    CanRunning = false;
                    Send(id);
                    break;
                case Message.CanSend:
                    if (!CanRunning)
                    {
                        Send(Message.GeneralError, ChannelNotRunning);
                        break;
                    }
                    Send(id);
                    if (CanChannel.TxEcho)
                    {
                        Echo(data);
                    }
                    break;
                default:
                    Send(Message.GeneralError, UnknownRequest);
                    break;
            }
        }

        /// <summary>
        /// Sends a transmitted frame back as a frame on the bus: the channel, flags (bit 0 RTR,
        /// bit 1 BRS, bit 2 ESI, bit 3 FDF, bit 4 transmitted), the CAN ID in 2 or 4 bytes, the data.
        /// </summary>
        private void Echo(byte[] request)
        {
            byte requestFlags = request[1];
            bool extended = (requestFlags & 8) != 0;
            byte flags = (byte)((requestFlags & 1) | (requestFlags & 2) | ((requestFlags & 4) << 1) | 16);
            byte[] canId = request.Skip(2).Take(extended ? 4 : 2).ToArray();
            Send(extended ? Message.CanFrameExtended : Message.CanFrameStandard,
                new[] { request[0], flags }.Concat(canId).Concat(request.Skip(6)).ToArray());
        }

        public void Dispose()
        {
            port.Disconnect();
        }
    }
}
