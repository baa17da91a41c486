/*
 * Turns a device reply into a pass or a typed exception. Check lets any reply containing OK
 * through and throws a ResponseException for any other reply, carrying the status it parsed.
 * Message maps each status to fixed text. GetDeviceInfo and UploadFirmware call Check to stop at
 * the first error reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Driver
{
    public class ResponseException : Exception
    {
        private const string E1Message = "Syntactic error, line is not matching IntelHex format.";
        /// <summary>
        /// E2 and E7 have no text, so their Message is empty.
        /// </summary>
        private const string E2Message = "";
        private const string E3Message = "Unsupported line type.";
        private const string E4Message = "Timeout, delay between messages was longer then 1 sec.";
        private const string E7Message = "";
        private const string UnknownMessage = "Unknown status code recived";

        private StatusCode statusCode;
        public StatusCode StatusCode { get { return statusCode; } }

        public override string Message
        {
            get
            {
                switch (statusCode)
                {
                    case StatusCode.E1:
                        return ResponseException.E1Message;
                    case StatusCode.E2:
                        return ResponseException.E2Message;
                    case StatusCode.E3:
                        return ResponseException.E3Message;
                    case StatusCode.E4:
                        return ResponseException.E4Message;
                    case StatusCode.E7:
                        return ResponseException.E7Message;
                    default:
                        return ResponseException.UnknownMessage;
                }
            }
        }

        public ResponseException(StatusCode statusCode)
        {
            this.statusCode = statusCode;
        }

        /// <summary>
        /// Any reply containing OK passes. Otherwise the whole reply, then its last two characters,
        /// are parsed as a status name; if neither parses to an error status, Unknown is thrown.
        /// </summary>
        public static void Check(string result)
        {
            // This is a substring match, so any reply with OK anywhere passes, including one that
            // also carries data, such as 000A0014OK followed by CR LF.
            if (result.Contains("OK")) return;

            // Math.Max keeps Remove from failing on replies shorter than two characters. With
            // exactly two characters nothing is removed, and the same text is parsed a second
            // time.
            if (Enum.TryParse(result, out StatusCode s) || Enum.TryParse(result.Remove(0, Math.Max(0, result.Length - 2)), out s))
            {
                switch (s)
                {
                    case StatusCode.OK:
                        return;
                    case StatusCode.E1:
                        throw new ResponseException(StatusCode.E1);
                    case StatusCode.E2:
                        throw new ResponseException(StatusCode.E2);
                    case StatusCode.E3:
                        throw new ResponseException(StatusCode.E3);
                    case StatusCode.E4:
                        throw new ResponseException(StatusCode.E4);
                    case StatusCode.E7:
                        throw new ResponseException(StatusCode.E7);
                    // Numbers and Unknown, which have no case here, are thrown as Unknown below.
                    default:
                        break;
                }
            }
            throw new ResponseException(StatusCode.Unknown);
        }
    }

}
