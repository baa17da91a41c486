using System;
using _1000baseT1PcApp.Messages;

namespace _1000baseT1PcApp
{
    public class ReceiveFrameMessage
    {
        public string Id { get; }
        public string Direction { get; }
        public byte DLC { get; }
        public string Timestamp { get; }
        public string Data { get; }
        public string Flags { get; }

        public ReceiveFrameMessage(int id, DirectionType direction, byte dlc, DateTime timestamp, byte[] data, bool extID, bool rtr, bool brs, bool esi, bool fdf)
        {
            // Extended IDs print as 8 hex digits, standard ones as 3.
            Id = id.ToString(extID ? "X8" : "X3");
            Direction = direction.ToString();
            DLC = dlc;
            Timestamp = timestamp.ToString("HH:mm:ss.ffff");
            // Trim removes the trailing comma; no flags gives an empty string.
            Flags = ((rtr ? "RTR," : "") + (brs ? "BRS," : "") + (esi ? "ESI," : "") + (fdf ? "FDF," : "")).Trim(',');
            // Each byte is followed by a space, so the text ends with one; empty data leaves Data
            // null.
            foreach (var b in data) Data += b.ToString("X2") + " ";
        }

        /// <summary>
        /// Error frames carry no ID, DLC or flags; those stay null or zero.
        /// </summary>
        public ReceiveFrameMessage(DirectionType direction, DateTime timestamp, CANErrorType errorType)
        {
            Direction = direction.ToString();
            Timestamp = timestamp.ToString("HH:mm:ss.ffff");
            Data = "Error frame: " + errorType.ToString();
        }

        public enum DirectionType
        {
            Rx = 0,
            Tx = 1,
        }
    }
}
