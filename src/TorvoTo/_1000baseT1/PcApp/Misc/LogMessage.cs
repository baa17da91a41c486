/*
 * Holds one log entry: message text, an error flag and its creation time.
 */
namespace TorvoTo._1000baseT1.PcApp.Misc
{
    /// <summary>
    /// Item of the attachment event log.
    /// </summary>
    public class LogMessage
    {
        public string Time { get; set; }
        public string Message { get; set; }
        public bool Error { get; set; }

        public LogMessage(string message, bool error)
        {
            // Local 24-hour time with four fractional digits, e.g. 14:03:07.1234; no date is kept.
            Time = DateTime.Now.ToString("HH:mm:ss.ffff");
            Message = message;
            Error = error;
        }
    }
}
