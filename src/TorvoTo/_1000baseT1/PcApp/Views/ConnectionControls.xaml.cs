using TorvoTo._1000baseT1.Api.Connection;
using TorvoTo._1000baseT1.PcApp.Models;
using System.Windows;
using System.Windows.Controls;



namespace TorvoTo._1000baseT1.PcApp.Views
{
    /// <summary>
    /// Interaction logic for ConnectionControls.xaml
    /// </summary>
    public partial class ConnectionControls : UserControl
    {
        /// <summary>
        /// Resolved from DataContext on every use. It stays null until a MainViewModel is assigned,
        /// so each handler below does nothing until then.
        /// </summary>
        private MainViewModel? Model => DataContext as MainViewModel;

        public ConnectionControls()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Event handler for connection interface change.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data.</param>
        private void InterfaceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also fires when the selection is only cleared. Then nothing was
            // added and there is no interface to switch to.
            if (e.AddedItems.Count == 0)
            {
                return;
            }

            //Change to the selected connection interface.
            IConnectionInterface interfaceItem = (IConnectionInterface)e.AddedItems[0];
            // The added item is cast to IConnectionInterface, so the combo box must hold only that
            // type. Any other item type throws InvalidCastException.
            Model?.Connector.SelectInterface(interfaceItem.InterfaceType);
        }

        /// <summary>
        /// Event handler for 'Refresh' button.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data.</param>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            Model?.RefreshConnections();
        }

        /// <summary>
        /// Event handler for 'Connect' button.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data.</param>
        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            Model?.Connector.Connect();
        }

        /// <summary>
        /// Event handler for 'Disconnect' button.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data.</param>
        private void DisconnectButton_Click(object sender, RoutedEventArgs e)
        {
            Model?.Connector.Disconnect();
        }
    }
}
