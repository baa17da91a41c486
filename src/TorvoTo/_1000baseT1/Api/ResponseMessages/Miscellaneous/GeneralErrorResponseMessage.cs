/*
 * Reads the error code that the device sends with a GeneralError message and turns it into a log
 * text.
 */
using TorvoTo._1000baseT1.Api.Misc;

namespace TorvoTo._1000baseT1.Api.ResponseMessages.Miscellaneous
{
    /// <summary>
    /// An error that the device reports. Payload: byte 0 the error.
    /// </summary>
    public class GeneralErrorResponseMessage(byte[] data) : ResponseMessage(MessageID.GeneralError, data)
    {
        public GeneralErrorType ErrorType => (GeneralErrorType)Data[0];

        /// <summary>
        /// A code without a text of its own shows its number, so code 7 reads "Device error 7."
        /// </summary>
        public string ErrorMessage => ErrorType switch
        {
            GeneralErrorType.UnknownRequest => "The device does not know the request.",
            GeneralErrorType.CANChannelAlreadyRunning => "The CAN channel is already running.",
            GeneralErrorType.CANChannelNotRunning => "The CAN channel is not running.",
            _ => $"Device error {(byte)ErrorType}."
        };
    }
}
