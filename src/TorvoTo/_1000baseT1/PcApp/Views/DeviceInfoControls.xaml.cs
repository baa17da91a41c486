using System.Windows.Controls;

namespace TorvoTo._1000baseT1.PcApp.Views
{
    /// <summary>
    /// Interaction logic for DeviceInfoControls.xaml
    /// </summary>
    public partial class DeviceInfoControls : UserControl
    {
        /// <summary>
        /// Only loads its XAML. This class adds no handlers or state.
        /// </summary>
        public DeviceInfoControls()
        {
            InitializeComponent();
        }
    }
}
