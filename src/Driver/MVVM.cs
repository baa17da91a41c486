/*
 * Provides the view model that lists ports for the chosen interface, offers the matching baud
 * rates, and connects or disconnects the selected port. Also holds the WPF converters, the event
 * arguments and the device-information model that the CAN driver fills. Changing SelectedInterface
 * raises notifications for the dependent lists. Their getters rebuild the lists from scratch and
 * can change SelectedConnection and Available as a side effect. The byte converters switch between
 * decimal and hex text according to the global display format. DeviceInfo parses hex strings from
 * device replies into IDs and versions and checks them against a firmware package.
 */
using TorvoTo.InterfaceDrivers.Common;
using TorvoTo.InterfaceDrivers.Kvaser;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Driver
{
    public class Connector : ModelBase
    {
        public event EventHandler<IPort> Connected;
        public event EventHandler Disconnected;

        private InterfaceType selectedInterface;

        public InterfaceType SelectedInterface
        {
            get
            {
                return this.selectedInterface;
            }
            set
            {
                this.selectedInterface = value;
                // Changing the interface invalidates the port list, the rate list and IsCan, so
                // bindings re-read those getters.
                InvokePropertyChanged("SelectedInterface");
                InvokePropertyChanged("AvailableConnections");
                InvokePropertyChanged("AvailableBaudRate");
                InvokePropertyChanged(nameof(IsCan));
            }
        }

        /// <summary>
        /// The field is non-nullable, so the nullable BaudRate property never returns null.
        /// </summary>
        private BaudRate baudRate = Driver.BaudRate.CAN_500K;

        private const BaudRate DefBR_RS232 = Driver.BaudRate.RS232_115200;
        private const BaudRate DefBR_CAN = Driver.BaudRate.CAN_500K;

        /// <summary>
        /// The getter builds new port objects on every read, and as a side effect selects the first
        /// one, unless a port is connected, and updates Available.
        /// </summary>
        public ObservableCollection<IPort> AvailableConnections
        {
            get
            {
                ObservableCollection<IPort> connections = new ObservableCollection<IPort>();

                switch (this.selectedInterface)
                {
                    case InterfaceType.RS232:
                        foreach (string portName in System.IO.Ports.SerialPort.GetPortNames())
                        {
                            // Adds one RS232 object for each serial port name the system reports.
                            connections.Add(new RS232(portName));
                        }

                        break;

                    case InterfaceType.CAN:
                        foreach (IInterface canInterface in this.factory.GetInterfaces())
                        {
                            // Each CAN built here subscribes to its interface's FrameReceived in
                            // its constructor.
                            CAN can = new CAN(canInterface as KvaserCanInterface);
                            // A null AllowedSNs admits every interface. Otherwise only listed
                            // serial numbers pass, and any port whose name contains Virtual is
                            // added regardless.
                            if (this.AllowedSNs == null || AllowedSNs.Contains(can.KvaserSerialNumber) ||
                                can.PortName.Contains("Virtual")) // Dodao virtualne kvaser kanale.
                            {
                                connections.Add(can);
                            }
                        }
                        break;
                }

                if (connections.Count > 0)
                {
                    Available = true;
                    // An open connection keeps its selection; otherwise the first port is selected
                    // again on every read.
                    if (!IsConnected)
                        this.SelectedConnection = connections[0];
                }
                else
                {
                    Available = false;
                }
                return connections;
            }
        }

        public ObservableCollection<KeyValuePair<string, BaudRate>> AvailableBaudRate
        {
            get
            {
                ObservableCollection<KeyValuePair<string, BaudRate>> baudRates =
                    new ObservableCollection<KeyValuePair<string, BaudRate>>();

                foreach (object o in Enum.GetValues(typeof(BaudRate)))
                {
                    // The DisplayAttribute on each enum value supplies the label, and its
                    // ResourceType tells whether the rate belongs to RS232 or to CAN.
                    DisplayAttribute da = ((Enum)o).GetAttributeOfType<DisplayAttribute>();

                    switch (this.selectedInterface)
                    {
                        case InterfaceType.RS232:
                            if (da.ResourceType == typeof(RS232))
                            {
                                baudRates.Add(new KeyValuePair<string, BaudRate>(da.Name, (BaudRate)o));
                            }
                            break;

                        case InterfaceType.CAN:
                            if (da.ResourceType == typeof(CAN))
                            {
                                // Relies on the enum's numeric order, so CAN values below CAN_125K
                                // are left out.
                                if ((BaudRate)o >= Driver.BaudRate.CAN_125K)
                                {
                                    baudRates.Add(new KeyValuePair<string, BaudRate>(da.Name, (BaudRate)o));
                                }
                            }
                            break;
                    }
                }
                return baudRates;
            }
        }

        public BaudRate? BaudRate
        {
            get
            {
                return baudRate;
            }
            set
            {
                // Null falls back to CAN_500K for CAN and to RS232_57600 otherwise, so clearing
                // the selection still leaves a rate.
                this.baudRate = value != null ? value.Value : SelectedInterface == InterfaceType.CAN ? Driver.BaudRate.CAN_500K : Driver.BaudRate.RS232_57600;
                InvokePropertyChanged("BaudRate");
                InvokePropertyChanged("Available");
            }
        }

        private bool available = false;

        public bool Available
        {
            private set
            {
                this.available = value; InvokePropertyChanged("Available");
            }
            // The getter computes the value instead of reading the field. Since BaudRate always
            // has a value, this is true exactly when a connection is selected. The setter only
            // stores the field and raises the notification.
            get { return this.BaudRate.HasValue && SelectedConnection != null; }
        }

        private IPort selectedConnection = null;
        public IPort SelectedConnection
        {
            get { return selectedConnection; }
            set
            {
                this.selectedConnection = value; InvokePropertyChanged("SelectedConnection");
                InvokePropertyChanged("Available");
            }
        }

        private KvaserInterfaceFactory factory =
            new KvaserInterfaceFactory();

        public bool IsCan { get { return SelectedInterface == InterfaceType.CAN; } }

        /// <summary>
        /// False when nothing is selected; otherwise returns whatever the selected port reports.
        /// </summary>
        public bool IsConnected { get { return SelectedConnection == null ? false : SelectedConnection.IsConnected; } }

        private bool channelsReady = false;
        public bool ChannelsReady { get { return this.channelsReady; } set { this.OnPropertyChanged(ref this.channelsReady, value); } }

        private bool connecting = false;
        public bool Connecting { get { return this.connecting; } set { this.OnPropertyChanged(ref this.connecting, value); } }

        /// <summary>
        /// Serial numbers of the Kvaser interfaces that may be listed; null lists all of them.
        /// </summary>
        public long[] AllowedSNs;

        public bool IsCanFD { get; set; }
        /// <summary>
        /// Data-phase bit rate that is passed to ConnectFD when IsCanFD is set.
        /// </summary>
        public int FDBaudRate { get; set; }

        public Connector()
        {

        }

        public void Connect()
        {
            this.Connecting = true;
            // The FD path needs a CAN port. For RS232, or when IsCanFD is off, the plain
            // IPort.Connect is used.
            if (IsCanFD && this.selectedConnection as Driver.CAN != null)
            {
                (this.selectedConnection as Driver.CAN).ConnectFD(baudRate, FDBaudRate);
            }
            else
            {
                this.selectedConnection.Connect(baudRate);
            }
            // The handler is attached only after a successful connect. If Connect throws,
            // Connecting stays true and Connected is not raised.
            this.selectedConnection.TransmittingFailed += SelectedConnection_TransmittingFailed;

            Connected?.Invoke(this, selectedConnection);
            InvokePropertyChanged("IsConnected");
        }

        private void SelectedConnection_TransmittingFailed(object sender, EventArgs e)
        {
        }

        public void Disconnect()
        {
            // Detaches the handler before disconnecting, undoing the subscription made in Connect.
            selectedConnection.TransmittingFailed -= SelectedConnection_TransmittingFailed;
            this.selectedConnection.Disconnect();
            Disconnected?.Invoke(this, EventArgs.Empty);
            InvokePropertyChanged("IsConnected");

            this.ChannelsReady = false;
            this.Connecting = false;
        }
        public void SetReady()
        {
            if (this.IsConnected)
            {
                // ChannelsReady is set only while connected, but Connecting is cleared in either
                // case.
                this.ChannelsReady = true;
            }
            this.Connecting = false;
        }
        /// <summary>
        /// Stops the old CAN port's listener and clears the selection before the factory is torn
        /// down and replaced. The next read of AvailableConnections then enumerates through the new
        /// factory. No notification is raised here; RefeshPorts does that.
        /// </summary>
        public void RefreshCAN()
        {
            (this.SelectedConnection as CAN)?.TerminateListener();
            this.SelectedConnection = null;

            this.factory.Deinitialize();
            this.factory = new KvaserInterfaceFactory();

        }
        public void RefeshPorts()
        {
            // Only raises the notification. Bindings then re-read AvailableConnections, which
            // rebuilds the list and may select the first port again.
            InvokePropertyChanged("AvailableConnections");
        }
    }
}

namespace Driver
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class TransmitterBytesConverter : ValidationRule, IValueConverter
    {
        /// <summary>
        /// Shared instance for use from bindings.
        /// </summary>
        public static TransmitterBytesConverter Instance { get; } = new TransmitterBytesConverter();
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch (value)
            {
                case byte val:
                    // 255 is shown as !! because ConvertBack returns 255 for text it cannot parse.
                    // A typed FF in hex, or 255 in decimal, therefore also displays as !!.
                    if (val == byte.MaxValue)
                    {
                        return "!!";
                    }
                    switch (Enviroment.Current.Format)
                    {
                        case DisplayFormat.Dec:
                            return val.ToString();
                        case DisplayFormat.Hex:
                            // Hex output has no padding, so 10 shows as A. A display format other
                            // than Dec or Hex breaks out of the switch and returns null.
                            return val.ToString("X");
                    }
                    break;
                default:
                    // Any value that is not a byte throws.
                    throw new Exception("Invalid value.");
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string valueStr = value.ToString();

            try
            {
                switch (Enviroment.Current.Format)
                {
                    case DisplayFormat.Dec:
                        return byte.Parse(valueStr);
                    case DisplayFormat.Hex:
                        return byte.Parse(valueStr, System.Globalization.NumberStyles.HexNumber);
                }
            }
            catch
            {
                // Parse failures and an unknown format both map to 255, the marker that Convert
                // renders as !!.
                return byte.MaxValue;
            }
            return byte.MaxValue;
        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // Applies the same number style as ConvertBack, using TryParse, so text that
            // ConvertBack cannot parse is flagged here.
            string valStr = value.ToString();

            switch (Enviroment.Current.Format)
            {
                case DisplayFormat.Dec:
                    if (!(byte.TryParse(valStr, out _)))
                    {
                        return new ValidationResult(false, "Invalid number");
                    }
                    return ValidationResult.ValidResult;
                case DisplayFormat.Hex:
                    if (!(byte.TryParse(valStr, System.Globalization.NumberStyles.HexNumber, default, out _)))
                    {
                        return new ValidationResult(false, "Invalid hex number");
                    }
                    return ValidationResult.ValidResult;
            }
            // Reached only for a display format other than Dec or Hex.
            return new ValidationResult(false, "Unknown error.");
        }
    }

    public class ValueFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values that are not bytes are shown as 0.
            switch (value)
            {
                case byte byteValue:
                    switch (Enviroment.Current.Format)
                    {
                        case DisplayFormat.Dec:
                            return byteValue.ToString();
                        case DisplayFormat.Hex:
                            return byteValue.ToString("X");
                        default:
                            throw new Exception($"Format {Enviroment.Current.Format} not specified");
                    }
            }
            return 0.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch (value)
            {
                case string text:
                    switch (Enviroment.Current.Format)
                    {
                        case DisplayFormat.Dec:
                            if (byte.TryParse(text, out byte res))
                            {
                                return res;
                            }
                            else
                            {
                                // Input that does not parse becomes 0.
                                return (byte)0;
                            }
                        case DisplayFormat.Hex:
                            if (byte.TryParse(text, System.Globalization.NumberStyles.HexNumber, culture, out res))
                            {
                                return res;
                            }
                            else
                            {
                                return (byte)0;
                            }
                        default:
                            throw new Exception($"Format {Enviroment.Current.Format} not specified");
                    }
            }
            // Input that is not a string returns a boxed int 0, not a byte.
            return 0;
        }
    }

    /// <summary>
    /// Carries one received frame. CAN fills TimeSpan with the frame timestamp in milliseconds and
    /// uses ID 0 for frames that are not responses.
    /// </summary>
    public class DataEventArgs
    {
        public MessageID ID { get; set; }
        public byte[] Data { get; set; }

        public long? TimeSpan { get; set; }

        public int FrameID { get; set; } = 0;

        public bool IsErrorFrame { get; set; }
        public byte[] RawData { get; set; } = null;

        public DataEventArgs(MessageID id, byte[] data, long? timeSpan = null, int frameID = 0, bool isError = false, byte[] raw = null)
        {
            this.ID = id;
            this.Data = data;
            this.TimeSpan = timeSpan;
            this.FrameID = frameID;
            this.IsErrorFrame = isError;
            this.RawData = raw;
        }
    }

    public class DeviceInfo : ModelBase
    {
        private ushort? productID;
        public ushort? ProductID
        {
            get { return productID; }
            set { OnPropertyChanged(ref productID, value); }
        }

        private ushort? variantID;
        public ushort? VariantID
        {
            get { return variantID; }
            set { OnPropertyChanged(ref variantID, value); }
        }

        private ushort? hwVersionID;
        public ushort? HwVersionID
        {
            get { return hwVersionID; }
            set { OnPropertyChanged(ref hwVersionID, value); }
        }

        public byte? HwVersionMinor
        {
            get
            {
                // The low byte of HwVersionID is the minor version and the high byte the major, so
                // 0x0203 gives 2.3. An unset ID reads as 0, so both properties return 0 and never
                // null.
                return (byte)(hwVersionID.GetValueOrDefault() & 0x00ff);
            }
        }

        public byte? HwVersionMajor
        {
            get
            {
                return (byte)(hwVersionID.GetValueOrDefault() >> 8);
            }
        }

        public bool FirstFlash
        {
            get
            {
                // True for an all-ones version, 0xFFFF.
                return (HwVersionMajor == 0xff && HwVersionMinor == 0xff);
            }
        }

        public bool SupportsNewHwVersionFormat
        {
            get
            {
                // Any non-zero major version counts as the newer format; an unset ID reads as
                // major 0.
                return (HwVersionMajor != 0x00);
            }
        }

        private byte? bootloaderID;
        public byte? BootloaderID
        {
            get { return bootloaderID; }
            set { OnPropertyChanged(ref bootloaderID, value); }
        }

        private string serialNumber;
        public string SerialNumber
        {
            get { return serialNumber; }
            set { OnPropertyChanged(ref serialNumber, value); }
        }

        private string firmwareVersion;
        public string FirmwareVersion
        {
            get { return firmwareVersion; }
            set { OnPropertyChanged(ref firmwareVersion, value); }
        }

        public bool CanChangeSN
        {
            get
            {
                // True only for an all-F serial number, compared as exact text.
                return this.serialNumber == "FFFFFFFF";
            }
        }

        public void SetConfiguration(string hex)
        {
            // Expects at least eight hex digits, variant first and then product, so 000A0014 gives
            // variant 10 and product 20. Shorter or non-hex input throws.
            string variantString = hex.Substring(0, 4);
            string productString = hex.Substring(4, 4);

            VariantID = ushort.Parse(variantString, System.Globalization.NumberStyles.HexNumber);
            ProductID = ushort.Parse(productString, System.Globalization.NumberStyles.HexNumber);
        }

        public void SetHwVersion(string hex)
        {
            // Takes characters 2–3 as the major version and 6–7 as the minor, so 00020003 gives
            // 0x0203. The string needs at least eight characters.
            string version = hex.Substring(2, 2) + hex.Substring(6, 2);

            HwVersionID = ushort.Parse(version, System.Globalization.NumberStyles.HexNumber);
        }

        public void SetBootloader(string hex)
        {
            // Hex text above FF, or text that is not hex, throws.
            BootloaderID = byte.Parse(hex, System.Globalization.NumberStyles.HexNumber);
        }

        public void SetFirmwareVersion(string hex)
        {
            // Any length other than four leaves the version unchanged.
            if (hex.Length != 4)
            {
                return;
            }
            // Each hex byte becomes a decimal part, so 0A05 gives 10.5, and a half that does not
            // parse is left empty, as in .5. The field is set directly, so no change notification
            // is raised.
            if (int.TryParse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out int major))
            {
                firmwareVersion = major.ToString();
            }
            else
            {
                firmwareVersion = String.Empty;
            }
            firmwareVersion += ".";
            if (int.TryParse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out int minor))
            {
                firmwareVersion += minor.ToString();
            }
        }

        public bool CheckFwVersion(MSF msf)
        {
            // Returns true without comparing when the package has no firmware version or the
            // device looks blank: serial FFFFFFFF, or any ID equal to 0xFFFF.
            if (string.IsNullOrEmpty(msf.FirmwareVersion) ||
                this.CanChangeSN ||
                this.variantID == 0xffff ||
                this.hwVersionID == 0xffff ||
                this.productID == 0xffff)
            {
                return true;
            }
            else if (this.variantID.ToString() == msf.Variant.Id &&
                    this.hwVersionID.ToString() == msf.HwVersion.Id &&
                    this.productID.ToString() == msf.Product.Id)
            {
                // Reached when all three IDs match as decimal strings. The full HwVersionID is
                // compared, so 0x0203 must equal a package ID of 515.
                return true;
            }
            return false;
        }
    }
}
