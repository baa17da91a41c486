using System.Windows;

namespace TorvoTo._1000baseT1.PcApp
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
