/*
 * Builds the list of connection interfaces that can be loaded, lets one be selected by type, and
 * opens or closes the port chosen in it. Connect and Disconnect keep the one open port in
 * connectedPort, which IsConnected reads. Each raises a change of IsConnected and then its own
 * event, so listeners find the new state already set.
 */
using System.Collections.ObjectModel;
using TorvoTo._1000baseT1.Api.Connection.Ports;

namespace TorvoTo._1000baseT1.Api.Connection
{
    /// <summary>
    /// Holds the connection interfaces that can be had, and connects the port selected in one.
    /// </summary>
    public class Connector : Driver.ModelBase
    {
        private IPort? connectedPort;

        public event Action<IPort>? Connected;
        public event Action? Disconnected;

        public ObservableCollection<IConnectionInterface> AllConnectionInterfaces { get; } = new ObservableCollection<IConnectionInterface>();

        public bool HasConnectionInterfaces => AllConnectionInterfaces.Any();

        private IConnectionInterface? selectedConnectionInterface;
        public IConnectionInterface? SelectedConnectionInterface
        {
            get => selectedConnectionInterface;
            private set => OnPropertyChanged(ref selectedConnectionInterface, value);
        }

        /// <summary>
        /// False while no port is held, and also when the held port failed to open.
        /// </summary>
        public bool IsConnected => connectedPort?.IsConnected == true;

        /// <summary>
        /// An interface whose driver cannot be loaded is left out.
        /// </summary>
        public Connector(params InterfaceType[] interfaceTypes)
        {
            // Distinct keeps a type given twice from adding a second interface of that type.
            foreach (InterfaceType interfaceType in interfaceTypes.Distinct())
            {
                try
                {
                    // A type without a case adds nothing, and HasConnectionInterface then reports
                    // it as missing, just like a driver that failed to load.
                    switch (interfaceType)
                    {
                        case InterfaceType.USB:
                            AllConnectionInterfaces.Add(new USBConnectionInterface());
                            break;
                        case InterfaceType.CAN:
                            AllConnectionInterfaces.Add(new CANConnectionInterface());
                            break;
                    }
                }
                catch (Exception)
                {
                    // Not available: HasConnectionInterface tells.
                }
            }
        }

        public bool HasConnectionInterface(InterfaceType interfaceType)
        {
            return AllConnectionInterfaces.Any(connectionInterface => connectionInterface.InterfaceType == interfaceType);
        }

        public void SelectInterface(InterfaceType interfaceType)
        {
            // Null when that type was not loaded, which Connect treats as nothing selected.
            SelectedConnectionInterface = AllConnectionInterfaces.FirstOrDefault(connectionInterface => connectionInterface.InterfaceType == interfaceType);
        }

        /// <summary>
        /// Connects the selected port at the selected rate, then raises Connected, also when the
        /// port failed to open (IsConnected then tells).
        /// </summary>
        public void Connect()
        {
            // Returns without raising Connected when no interface is selected, when it is not a
            // ConnectionInterface, or when it has no selected port.
            if (SelectedConnectionInterface is not ConnectionInterface connectionInterface || connectionInterface.SelectedConnection is not IPort port)
                return;

            port.Connect(connectionInterface.PortBaudRate);
            // The port is kept even if it did not open, so a later Disconnect still closes it.
            connectedPort = port;
            InvokePropertyChanged(nameof(IsConnected));
            Connected?.Invoke(port);
        }

        public void Disconnect()
        {
            if (connectedPort is not IPort port)
                return;

            // Cleared before the port closes, so IsConnected reads false from here on, including
            // for handlers of Disconnected.
            connectedPort = null;
            port.Disconnect();
            InvokePropertyChanged(nameof(IsConnected));
            Disconnected?.Invoke();
        }
    }
}
