using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.Ports;
using TorvoTo._1000baseT1.Api.Connection.Ports;
using TorvoTo._1000baseT1.Api.Misc;
using TorvoTo._1000baseT1.Api.Utils;
using TorvoTo.InterfaceDrivers.Kvaser;

namespace TorvoTo._1000baseT1.Api.Connection
{
    public enum InterfaceType
    {
        /// <summary>
        /// No interface; for internal use only.
        /// </summary>
        [Browsable(false)]
        None = 0,
        USB = 1,
        CAN = 2
    }

    /// <summary>
    /// One way to reach the device: the ports it offers and the one selected.
    /// </summary>
    public interface IConnectionInterface : INotifyPropertyChanged
    {
        InterfaceType InterfaceType { get; }
        ObservableCollection<IPort> AvailableConnections { get; }
        IPort? SelectedConnection { get; set; }
        void SelectConnection(string portName);
        void RefreshAvailableConnections();
    }

    public abstract class ConnectionInterface : Driver.ModelBase, IConnectionInterface
    {
        public abstract InterfaceType InterfaceType { get; }

        public ObservableCollection<IPort> AvailableConnections { get; } = new ObservableCollection<IPort>();

        private IPort? selectedConnection;
        public IPort? SelectedConnection { get => selectedConnection; set => OnPropertyChanged(ref selectedConnection, value); }

        /// <summary>
        /// The Driver's rate that the selected port is connected at.
        /// </summary>
        internal abstract Driver.BaudRate PortBaudRate { get; }

        protected abstract IEnumerable<IPort> FindConnections();

        public void SelectConnection(string portName)
        {
            SelectedConnection = AvailableConnections.FirstOrDefault(port => port.PortName == portName);
        }

        /// <summary>
        /// Lists the ports anew; the selected one stays selected if it is still there, else the
        /// first is.
        /// </summary>
        public void RefreshAvailableConnections()
        {
            string? selectedPortName = SelectedConnection?.PortName;
            AvailableConnections.Clear();
            foreach (IPort port in FindConnections())
            {
                AvailableConnections.Add(port);
            }
            SelectedConnection = AvailableConnections.FirstOrDefault(port => port.PortName == selectedPortName)
                ?? AvailableConnections.FirstOrDefault();
        }

        public override string ToString() => InterfaceType.ToString();
    }

    /// <summary>
    /// The device's virtual COM ports.
    /// </summary>
    public class USBConnectionInterface : ConnectionInterface
    {
        public override InterfaceType InterfaceType => InterfaceType.USB;

        private USBBaudRate baudRate = EnumUtils.GetDefaultValue<USBBaudRate>();
        public USBBaudRate BaudRate { get => baudRate; set => OnPropertyChanged(ref baudRate, value); }

        internal override Driver.BaudRate PortBaudRate =>
            (Driver.BaudRate)Driver.Extensions.GetNamesValues(typeof(Driver.BaudRate)).First(x => x.Key == ((int)BaudRate).ToString()).Value;

        public USBConnectionInterface()
        {
            RefreshAvailableConnections();
        }

        protected override IEnumerable<IPort> FindConnections() => SerialPort.GetPortNames().Select(name => new USB(name));
    }

    /// <summary>
    /// The channels of the Kvaser CAN adapter.
    /// </summary>
    public class CANConnectionInterface : ConnectionInterface
    {
        private KvaserInterfaceFactory factory = new KvaserInterfaceFactory();

        public override InterfaceType InterfaceType => InterfaceType.CAN;

        private CanArbitrationBaudRate arbitrationBaudRate = EnumUtils.GetDefaultValue<CanArbitrationBaudRate>();
        public CanArbitrationBaudRate ArbitrationBaudRate { get => arbitrationBaudRate; set => OnPropertyChanged(ref arbitrationBaudRate, value); }

        internal override Driver.BaudRate PortBaudRate => (Driver.BaudRate)(int)ArbitrationBaudRate;

        public CANConnectionInterface()
        {
            RefreshAvailableConnections();
        }

        /// <summary>
        /// Closes the channels listed before and starts the adapter's driver anew, so that the
        /// channels are enumerated from scratch.
        /// </summary>
        protected override IEnumerable<IPort> FindConnections()
        {
            factory.Deinitialize();
            factory = new KvaserInterfaceFactory();
            return factory.GetInterfaces().Select(channel => new Ports.CAN((KvaserCanInterface)channel));
        }
    }
}
