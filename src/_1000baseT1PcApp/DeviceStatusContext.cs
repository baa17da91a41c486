/*
 * Holds a device's identity strings and the status of its T1 and T interfaces as nullable values,
 * and raises PropertyChanged whenever one of them changes so bound views can refresh. Every setter
 * first compares the new value with the stored one and returns without notifying when they match,
 * so repeated writes of the same value are silent. Strings use ordinal comparison and bool? values
 * use object equality, which keeps null distinct from false. Nothing is parsed or checked here;
 * callers supply the already formatted strings.
 */
using System.ComponentModel;

namespace _1000baseT1PcApp
{
    /// <summary>
    /// The device status object contains informations like serial number,
    /// T1 link status, etc.
    /// </summary>
    public class DeviceStatusContext : INotifyPropertyChanged
    {
        /**************************************************************************************************
         * Raw Properties
         **************************************************************************************************/

        private string? _serialNumber;
        private string? _hardwareNumber;
        private string? _softwareNumber;
        private string? _t1LinkSpeed;
        /// <summary>
        /// Each bool? has three states, true, false and null, and the setters below treat all three
        /// as different values.
        /// </summary>
        private bool? _t1LinkUp;
        private bool? _t1AutoNegotiation;
        private bool? _t1AutoNegotiationDone;
        private bool? _t1InversedPolarity;
        private bool? _t1IsMaster;
        private bool? _t1PacketGeneratorEnabled;
        private bool? _t1LegacyMode;
        private string? _tLinkSpeed;
        private bool? _tLinkUp;
        private bool? _tIsMaster;
        /// <summary>
        /// Both register dumps are stored as single strings and replaced whole, so any change in
        /// one register notifies for the entire string.
        /// </summary>
        private string? _t1Register;
        private string? _t1000Register;

        /// <summary>
        /// Device's serial number.
        /// </summary>
        public string? SerialNumber
        {
            get => _serialNumber;
            set
            {
                // Ordinal comparison is case-sensitive: "ab" to "AB" counts as a change and
                // notifies, null to null returns early, and null to an empty string notifies.
                if (string.Equals(_serialNumber, value, StringComparison.Ordinal))
                    return;

                // The field is written before the event is raised, so handlers that read the
                // property see the new value.
                _serialNumber = value;
                // nameof keeps the event's property name in step with the property; listeners
                // match on this exact string.
                OnPropertyChanged(nameof(SerialNumber));
            }
        }

        /// <summary>
        /// Device's version registers as hex string.
        /// </summary>
        public string? HardwareNumber
        {
            get => _hardwareNumber;
            set
            {
                // Same early return as SerialNumber, which prevents notification loops when a
                // bound view writes the value back.
                if (string.Equals(_hardwareNumber, value, StringComparison.Ordinal))
                    return;

                _hardwareNumber = value;
                OnPropertyChanged(nameof(HardwareNumber));
            }
        }

        /// <summary>
        /// Device's software version as string.
        /// </summary>
        public string? SoftwareNumber
        {
            get => _softwareNumber;
            set
            {
                if (string.Equals(_softwareNumber, value, StringComparison.Ordinal))
                    return;

                _softwareNumber = value;
                OnPropertyChanged(nameof(SoftwareNumber));
            }
        }

        /// <summary>
        /// T1 interface current link speed or as string.
        /// </summary>
        public string? T1LinkSpeed
        {
            get => _t1LinkSpeed;
            set
            {
                // The speed is stored exactly as given; different spellings of the same speed
                // compare unequal and notify.
                if (string.Equals(_t1LinkSpeed, value, StringComparison.Ordinal))
                    return;

                _t1LinkSpeed = value;
                OnPropertyChanged(nameof(T1LinkSpeed));
            }
        }

        /// <summary>
        /// T1 interface link up/down.
        /// </summary>
        public bool? T1LinkUp
        {
            get => _t1LinkUp;
            set
            {
                // object.Equals on the boxed nullable: null and null are equal, null and false are
                // not, so going from unset to false still notifies.
                if (Equals(_t1LinkUp, value))
                    return;

                _t1LinkUp = value;
                OnPropertyChanged(nameof(T1LinkUp));
            }
        }

        /// <summary>
        /// T1 interface auto negotiation active/inactive.
        /// </summary>
        public bool? T1AutoNegotiation
        {
            get => _t1AutoNegotiation;
            set
            {
                // Same three-state check; for example, setting false twice notifies only on the
                // first write.
                if (Equals(_t1AutoNegotiation, value))
                    return;

                _t1AutoNegotiation = value;
                OnPropertyChanged(nameof(T1AutoNegotiation));
            }
        }

        /// <summary>
        /// T1 interface auto negotiation completed.
        /// </summary>
        public bool? T1AutoNegotiationDone
        {
            get => _t1AutoNegotiationDone;
            set
            {
                // Whether negotiation finished is stored apart from whether it is enabled; nothing
                // here keeps the two consistent.
                if (Equals(_t1AutoNegotiationDone, value))
                    return;

                _t1AutoNegotiationDone = value;
                OnPropertyChanged(nameof(T1AutoNegotiationDone));
            }
        }

        /// <summary>
        /// T1 interface inversed polarity active/inactive.
        /// </summary>
        public bool? T1InversedPolarity
        {
            get => _t1InversedPolarity;
            set
            {
                if (Equals(_t1InversedPolarity, value))
                    return;

                _t1InversedPolarity = value;
                OnPropertyChanged(nameof(T1InversedPolarity));
            }
        }

        /// <summary>
        /// T1 interface detected master or slave mode.
        /// </summary>
        public bool? T1IsMaster
        {
            get => _t1IsMaster;
            set
            {
                // true and false are the only set values; null is a separate third state, not a
                // default to either.
                if (Equals(_t1IsMaster, value))
                    return;

                _t1IsMaster = value;
                OnPropertyChanged(nameof(T1IsMaster));
            }
        }

        /// <summary>
        /// T1 interface packet generator active/inactive.
        /// </summary>
        public bool? T1PacketGeneratorEnabled
        {
            get => _t1PacketGeneratorEnabled;
            set
            {
                // Only a real change notifies, so reapplying the same generator state raises no
                // event.
                if (Equals(_t1PacketGeneratorEnabled, value))
                    return;

                _t1PacketGeneratorEnabled = value;
                OnPropertyChanged(nameof(T1PacketGeneratorEnabled));
            }
        }

        /// <summary>
        /// T1 interface legacy mode active/inactive.
        /// </summary>
        public bool? T1LegacyMode
        {
            get => _t1LegacyMode;
            set
            {
                if (Equals(_t1LegacyMode, value))
                    return;

                _t1LegacyMode = value;
                OnPropertyChanged(nameof(T1LegacyMode));
            }
        }

        /// <summary>
        /// T interface current link speed or as string.
        /// </summary>
        public string? TLinkSpeed
        {
            get => _tLinkSpeed;
            set
            {
                // Same ordinal rule as T1LinkSpeed, applied to the T interface.
                if (string.Equals(_tLinkSpeed, value, StringComparison.Ordinal))
                    return;

                _tLinkSpeed = value;
                OnPropertyChanged(nameof(TLinkSpeed));
            }
        }

        /// <summary>
        /// T interface link up/down.
        /// </summary>
        public bool? TLinkUp
        {
            get => _tLinkUp;
            set
            {
                // Same three-state equality as T1LinkUp.
                if (Equals(_tLinkUp, value))
                    return;

                _tLinkUp = value;
                OnPropertyChanged(nameof(TLinkUp));
            }
        }

        /// <summary>
        /// T interface detected master or slave mode.
        /// </summary>
        public bool? TIsMaster
        {
            get => _tIsMaster;
            set
            {
                if (Equals(_tIsMaster, value))
                    return;

                _tIsMaster = value;
                OnPropertyChanged(nameof(TIsMaster));
            }
        }

        /// <summary>
        /// T1 interface register values in hex separated by space.
        /// </summary>
        public string? T1Register
        {
            get => _t1Register;
            set
            {
                // A single changed character anywhere in the dump makes the whole string unequal
                // and raises one notification.
                if (string.Equals(_t1Register, value, StringComparison.Ordinal))
                    return;

                _t1Register = value;
                OnPropertyChanged(nameof(T1Register));
            }
        }

        /// <summary>
        /// T interface register values in hex separated by space.
        /// </summary>
        public string? T1000Register
        {
            get => _t1000Register;
            set
            {
                // Despite its doc comment naming the T interface, this property has its own field
                // and its own change name.
                if (string.Equals(_t1000Register, value, StringComparison.Ordinal))
                    return;

                _t1000Register = value;
                // Listeners receive "T1000Register", not "TRegister".
                OnPropertyChanged(nameof(T1000Register));
            }
        }

        /// <summary>
        /// Raised on the thread that calls the setter; the class does no marshalling to another
        /// thread.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Protected, so derived classes can raise notifications for their own properties through
        /// the same event.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is read once, so a subscriber removed on another thread between the
            // check and the call causes no null dereference; with no subscribers the event args
            // are never created.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
