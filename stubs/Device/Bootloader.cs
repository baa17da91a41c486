// Stand-in for the device's bootloader: on a virtual CAN channel it answers what Driver.CAN's
// AttemptFlash sends, from the state that its owner sets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Driver;
using TorvoTo.InterfaceDrivers.Kvaser;

namespace Device
{
    public class Bootloader : IDisposable
    {
        /// <summary>
        /// The fixed IDs of the bootloader: ASCII lines come in on the first and are answered on
        /// the second.
        /// </summary>
        public const int LineID = 1281;
        public const int ReplyID = 1153;
        public const int HoldID = 0x1FFFFFFF;

        private readonly CAN can;
        private readonly StringBuilder line = new StringBuilder();

        public uint DeviceId { get; set; }
        public ushort VariantId { get; set; }
        public ushort ProductId { get; set; }
        public string SerialNumber { get; set; } = "FFFFFFFF";
        public byte HwVersionMajor { get; set; }
        public byte HwVersionMinor { get; set; }
        public byte FirmwareMajor { get; set; }
        public byte FirmwareMinor { get; set; }

        /// <summary>
        /// Set by the empty frame on HoldID or by DelayBoot; only then are lines answered.
        /// </summary>
        public bool InBootloader { get; private set; }
        public bool BootDelayed { get; private set; }
        public List<string> HexLines { get; } = new List<string>();

        public Bootloader(KvaserCanInterface channel)
        {
            can = new CAN(channel);
            can.FrameReceivedOverride += OnFrameReceived;
            can.Connect(BaudRate.CAN_500K);
        }

        private void OnFrameReceived(object sender, DataEventArgs e)
        {
            uint commandId = CAN.BASE_CMD_ID + (DeviceId << 8) + can.ConfiguratorId;
            if (e.FrameID == HoldID && e.Data.Length == 0)
            {
                InBootloader = true;
            }
            else if (e.FrameID == commandId && e.Data.Length > 0 && e.Data[0] == (byte)MessageID.DelayBoot)
            {
                InBootloader = BootDelayed = true;
            }
            else if (e.FrameID == LineID && InBootloader)
            {
                line.Append(Encoding.ASCII.GetString(e.Data));
                int end = line.ToString().IndexOf('\r');
                if (end >= 0)
                {
                    string text = line.ToString(0, end);
                    line.Remove(0, end + 1);
                    Reply(Answer(text));
                }
            }
        }

        private string Answer(string text)
        {
            switch (text)
            {
                case Cmnds.Read.Configuration:
                    return $"{VariantId:X4}{ProductId:X4}OK\r\n";
                case Cmnds.Read.SerialNumber:
                    return SerialNumber + "OK\r\n";
                case Cmnds.Read.Hardware:
                    return $"{HwVersionMajor:X4}{HwVersionMinor:X4}OK\r\n";
                case Cmnds.Read.FWversion:
                    return $"{FirmwareMajor:X2}{FirmwareMinor:X2}OK\r\n";
            }
            HexLines.Add(text);
            return CheckHexLine(text) + "\r\n";
        }

        /// <summary>
        /// Checks an Intel HEX line: ':', byte count, 16-bit address, record type, data, then a
        /// checksum that brings the sum of all bytes to zero.
        /// </summary>
        private static string CheckHexLine(string text)
        {
            if (text.Length < 11 || text[0] != ':' || text.Length % 2 == 0 ||
                !text.Skip(1).All(Uri.IsHexDigit))
            {
                return nameof(StatusCode.E1);
            }
            byte[] bytes = Convert.FromHexString(text.Substring(1));
            if (bytes[0] + 5 != bytes.Length || bytes.Sum(b => b) % 256 != 0)
            {
                return nameof(StatusCode.E1);
            }
            return bytes[3] <= 5 ? nameof(StatusCode.OK) : nameof(StatusCode.E3);
        }

        private void Reply(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            for (int i = 0; i < bytes.Length; i += 8)
            {
                can.SendData(ReplyID, bytes.Skip(i).Take(8).ToArray());
            }
        }

        public void Dispose()
        {
            can.Disconnect();
        }
    }
}
