using TorvoTo._1000baseT1.PcApp.Models;
using System.Windows;
using System.Windows.Controls;

namespace TorvoTo._1000baseT1.PcApp.Views.Tabs.Ethernet.T1000
{
    /// <summary>
    /// Interaction logic for T1000CableTest.xaml
    /// </summary>
    public partial class T1000CableTest : UserControl
    {
        /// <summary>
        /// Null until a MainViewModel is set as DataContext. Until then the button does nothing.
        /// </summary>
        private MainViewModel? Model => DataContext as MainViewModel;

        public T1000CableTest()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Event handler for 'Do T1000 Cable Test' button click event.
        /// </summary>
        private void DoCableTestT1000Button_Click(object sender, RoutedEventArgs e)
        {
            // No test settings are passed here. The view model decides them.
            Model?.DoCableTestT1000();
        }
    }
}
