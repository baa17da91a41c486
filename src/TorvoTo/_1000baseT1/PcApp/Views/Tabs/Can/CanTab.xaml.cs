using TorvoTo._1000baseT1.PcApp.Models;
using TorvoTo.InterfaceDrivers.Common;
using System.Windows;
using System.Windows.Controls;

namespace TorvoTo._1000baseT1.PcApp.Views.Tabs.Can
{
    /// <summary>
    /// Interaction logic for CanTab.xaml
    /// </summary>
    public partial class CanTab : UserControl
    {
        /// <summary>
        /// The data lengths a frame may have: 0 to 8 bytes, and the longer lengths of CAN FD.
        /// </summary>
        public static int[] AllowedDataLengths { get; } =
            Enumerable.Range(0, 9).Union(Enum.GetValues<DataLength>().Select(length => (int)length)).ToArray();

        /// <summary>
        /// Null until a MainViewModel is set as DataContext. Until then the buttons do nothing.
        /// </summary>
        private MainViewModel? Model => DataContext as MainViewModel;

        public CanTab()
        {
            InitializeComponent();
        }

        private void ConfigureButton_Click(object sender, RoutedEventArgs e)
        {
            Model?.SetDeviceCanConfiguration();
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            Model?.StartCanChannel();
        }

        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            Model?.StopCanChannel();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            Model?.SaveCanConfigurationToEEPROM();
        }

        private void LoadButton_Click(object sender, RoutedEventArgs e)
        {
            Model?.LoadCanConfigurationFromEEPROM();
        }

        private void DefaultsButton_Click(object sender, RoutedEventArgs e)
        {
            Model?.RestoreDefaultCanConfiguration();
        }

        private void TransmitButton_Click(object sender, RoutedEventArgs e)
        {
            Model?.TransmitCanFrame();
        }
    }
}
