/*
 * Plain view: the constructor only calls InitializeComponent to build the control from its XAML;
 * no handlers exist here.
 */
using System.Windows.Controls;

namespace TorvoTo._1000baseT1.PcApp.Views.Tabs.Ethernet.T1000
{
    /// <summary>
    /// Interaction logic for T1000PortStatusControls.xaml
    /// </summary>
    public partial class T1000PortStatusControls : UserControl
    {
        public T1000PortStatusControls()
        {
            InitializeComponent();
        }
    }
}
