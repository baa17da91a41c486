/*
 * User control whose code-behind adds no members beyond the constructor, which builds the tab from
 * its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TorvoTo._1000baseT1.PcApp.Views.Tabs.Ethernet
{
    /// <summary>
    /// Interaction logic for EthernetTab.xaml
    /// </summary>
    public partial class EthernetTab : UserControl
    {
        public EthernetTab()
        {
            InitializeComponent();
        }
    }
}
