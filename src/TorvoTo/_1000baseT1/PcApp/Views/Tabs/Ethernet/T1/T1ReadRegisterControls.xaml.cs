using TorvoTo._1000baseT1.PcApp.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace TorvoTo._1000baseT1.PcApp.Views.Tabs.Ethernet.T1
{
    /// <summary>
    /// Interaction logic for T1ReadRegisterControls.xaml
    /// </summary>
    public partial class T1ReadRegisterControls : UserControl
    {
        /// <summary>
        /// Null until a MainViewModel is set as DataContext. Until then the button does nothing.
        /// </summary>
        private MainViewModel? Model => DataContext as MainViewModel;

        public T1ReadRegisterControls()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Event handler for 'Read T1 Register' button click event.
        /// </summary>
        private void ReadT1RegisterButton_Click(object sender, RoutedEventArgs e)
        {
            // Takes no arguments, so which register is read is decided inside the view model.
            Model?.ReadT1RegisterValue();
        }
    }
}
