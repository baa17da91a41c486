/*
 * Code-behind with no handlers or state; InitializeComponent loads the XAML markup that defines
 * everything the control shows.
 */
using System.Windows.Controls;

namespace TorvoTo._1000baseT1.PcApp.Views.Tabs.Ethernet.T1
{
    /// <summary>
    /// Interaction logic for T1LinkQualityControls.xaml
    /// </summary>
    public partial class T1LinkQualityControls : UserControl
    {
        public T1LinkQualityControls()
        {
            InitializeComponent();
        }
    }
}
