/*
 * Holds the register addresses the user picks, builds the read requests from them, and writes the
 * values that come back into display strings. ApplyResponse can be handed any response, since it
 * acts only on the two register replies. ResetProperties clears the shown values and leaves the
 * addresses for the next read.
 */
using TorvoTo._1000baseT1.Api.RequestMessages.DeviceDiagnostic;
using TorvoTo._1000baseT1.Api.ResponseMessages;
using TorvoTo._1000baseT1.Api.ResponseMessages.DeviceDiagnostic;
using TorvoTo._1000baseT1.PcApp.Misc;

namespace TorvoTo._1000baseT1.PcApp.Models.Contexts {
    /// <summary>
    /// The PHY registers to read, and the values last read: a T1 register is addressed by a device
    /// and a register address, a T1000 register by its number.
    /// </summary>
    public class RegisterContext : ModelBase, IResponseApplicable {
        private byte _t1Device;
        public byte T1Device { get => _t1Device; set => OnPropertyChanged(ref _t1Device, value); }

        private ushort _t1RegisterAddress;
        public ushort T1RegisterAddress { get => _t1RegisterAddress; set => OnPropertyChanged(ref _t1RegisterAddress, value); }

        private byte _t1000Register;
        public byte T1000Register { get => _t1000Register; set => OnPropertyChanged(ref _t1000Register, value); }

        /// <summary>
        /// Null until a reply arrives, and null again after ResetProperties.
        /// </summary>
        private string? _t1RegisterValue;
        public string? T1RegisterValue { get => _t1RegisterValue; set => OnPropertyChanged(ref _t1RegisterValue, value); }

        private string? _t1000RegisterValue;
        public string? T1000RegisterValue { get => _t1000RegisterValue; set => OnPropertyChanged(ref _t1000RegisterValue, value); }

        /// <summary>
        /// Each call copies the current inputs into a new request, so changing them later does not
        /// alter a request already made.
        /// </summary>
        public ReadT1RegisterRequestMessage CreateReadT1RegisterRequest()
            => new ReadT1RegisterRequestMessage() {
                Device = T1Device,
                RegisterAddress = T1RegisterAddress
            };

        public ReadT1000RegisterRequestMessage CreateReadT1000RegisterRequest()
            => new ReadT1000RegisterRequestMessage() {
                Register = T1000Register
            };

        public void ApplyResponse(ResponseMessage response) {
            // Any other response type falls through and is ignored.
            switch(response) {
                case ReadT1RegisterResponseMessage t1RegisterResponse:
                    // X4 pads to at least four hex digits, so a value of 0x141 reads "0x0141".
                    T1RegisterValue = $"0x{t1RegisterResponse.Value:X4}";
                    break;
                case ReadT1000RegisterResponseMessage t1000RegisterResponse:
                    T1000RegisterValue = $"0x{t1000RegisterResponse.Value:X4}";
                    break;
            }
        }

        /// <summary>
        /// Only the values read are cleared; the registers chosen stay.
        /// </summary>
        public override void ResetProperties() {
            T1RegisterValue = null;
            T1000RegisterValue = null;
        }
    }
}
