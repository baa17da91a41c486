using TorvoTo._1000baseT1.PcApp.Models;
using System.Windows;
using System.Windows.Controls;

namespace TorvoTo._1000baseT1.PcApp.Views.Tabs.Ethernet.T1
{
    /// <summary>
    /// Interaction logic for T1TestModesControls.xaml
    /// </summary>
    public partial class T1TestModesControls : UserControl
    {
        /// <summary>
        /// Null until a MainViewModel is set as DataContext. Until then both buttons do nothing.
        /// </summary>
        private MainViewModel? Model => DataContext as MainViewModel;

        public T1TestModesControls()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Event handler for 'Set Test Modes 100' button click event.
        /// </summary>
        private void SetTestModes100Button_Click(object sender, RoutedEventArgs e)
        {
            // Each button calls its own view-model method. No mode or speed is passed from this
            // control.
            Model?.SetTestMode100();
        }

        /// <summary>
        /// Event handler for 'Set Test Modes 1000' button click event.
        /// </summary>
        private void SetTestModes1000Button_Click(object sender, RoutedEventArgs e)
        {
            Model?.SetTestMode1000();
        }


    }
}
