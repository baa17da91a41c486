using TorvoTo._1000baseT1.PcApp.Models;
using System.Windows;
using System.Windows.Controls;

namespace TorvoTo._1000baseT1.PcApp.Views.Tabs.Ethernet.T1
{
    /// <summary>
    /// Interaction logic for T1CableTestControls.xaml
    /// </summary>
    public partial class T1CableTestControls : UserControl
    {
        /// <summary>
        /// Null until a MainViewModel is set as DataContext. Until then the button does nothing.
        /// </summary>
        private MainViewModel? Model => DataContext as MainViewModel;

        public T1CableTestControls()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Event handler for 'Do T1 Cable Test' button click event.
        /// </summary>
        private void DoCableTestT1Button_Click(object sender, RoutedEventArgs e)
        {
            // No test settings are passed here. The view model decides them.
            Model?.DoCableTestT1();
        }
    }
}
