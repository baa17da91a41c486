/*
 * Turns CAN frames and CAN error frames from the device's responses into display strings, one row
 * each. The first constructor formats the ID, timestamp, flags and payload. The two constructors
 * that take response messages map their fields onto the first two constructors.
 */
using System;
using TorvoTo._1000baseT1.Api.Misc;
using TorvoTo._1000baseT1.Api.ResponseMessages.CANCommunicationControl;

namespace TorvoTo._1000baseT1.PcApp.Misc
{
    public class CanFrameMessageInfo
    {
        public string Id { get; }
        public string Direction { get; }
        public byte DLC { get; }
        public string Timestamp { get; }
        public string Data { get; }
        public string Flags { get; }

        public CanFrameMessageInfo(int id, DirectionType direction, byte dlc, DateTime timestamp, byte[] data, bool extID, bool rtr, bool brs, bool esi, bool fdf)
        {
            // Extended IDs print as eight hex digits and standard ones as three, so 0x123 gives
            // "123" and extended 0x1ABCDEF gives "01ABCDEF".
            Id = id.ToString(extID ? "X8" : "X3");
            Direction = direction.ToString();
            DLC = dlc;
            Timestamp = timestamp.ToString("HH:mm:ss.ffff");
            // Each set flag adds its name and a comma, then the outer commas are trimmed: RTR with
            // FDF gives "RTR,FDF", and no flags give an empty string.
            Flags = ((rtr ? "RTR," : "") + (brs ? "BRS," : "") + (esi ? "ESI," : "") + (fdf ? "FDF," : "")).Trim(',');
            // Each byte becomes two hex digits and a space, so {0x0A, 0xFF} gives "0A FF ". With
            // an empty payload, Data stays null.
            foreach (var b in data) Data += b.ToString("X2") + " ";
        }

        /// <summary>
        /// Id, DLC and Flags keep their default values here.
        /// </summary>
        public CanFrameMessageInfo(DirectionType direction, DateTime timestamp, CANErrorType errorType)
        {
            Direction = direction.ToString();
            Timestamp = timestamp.ToString("HH:mm:ss.ffff");
            Data = "Error frame: " + errorType.ToString();
        }

        /// <summary>
        /// A frame on the device's channel; a transmitted one comes back as TX echo.
        /// </summary>
        public CanFrameMessageInfo(CanReceivedMessageResponseMessage message)
            : this((int)message.CanID, message.Transmitted ? DirectionType.Tx : DirectionType.Rx, (byte)message.FrameData.Length,
                  message.Timestamp, message.FrameData, message.ExtendedIDUsed, message.RTR, message.BRS, message.ESI, message.FDF)
        {
        }

        public CanFrameMessageInfo(CanErrorFrameResponseMessage message)
            : this(DirectionType.Rx, message.Timestamp, message.ErrorType)
        {
        }

        public enum DirectionType
        {
            Rx = 0,
            Tx = 1,
        }
    }
}
