using TorvoTo._1000baseT1.PcApp.Models;
using System.Windows;
using System.Windows.Controls;

namespace TorvoTo._1000baseT1.PcApp.Views.Tabs.Ethernet
{
    /// <summary>
    /// Interaction logic for DeviceConfigurationControls.xaml
    /// </summary>
    public partial class DeviceConfigurationControls : UserControl
    {
        /// <summary>
        /// Null until a MainViewModel is set as DataContext. Until then both buttons do nothing.
        /// </summary>
        private MainViewModel? Model => DataContext as MainViewModel;

        public DeviceConfigurationControls()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Event handler for 'Write Device Configuration' button click event.
        /// </summary>
        private void WriteDeviceConfigurationButton_Click(object sender, RoutedEventArgs e)
        {
            // Both actions go straight to the view model. This control adds no confirmation or
            // state checks.
            Model?.WriteDeviceConfiguration();
        }

        /// <summary>
        /// Event handler for 'Release Device Configuration' button click event.
        /// </summary>
        private void ReleaseDeviceConfigurationButton_Click(object sender, RoutedEventArgs e)
        {
            Model?.ReleaseDeviceConfiguration();
        }
    }
}
