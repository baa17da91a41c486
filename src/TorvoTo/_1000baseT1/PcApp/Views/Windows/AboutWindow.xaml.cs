/*
 * Shows the executing assembly's version and opens requested hyperlinks through the operating
 * system shell.
 */
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;

namespace TorvoTo._1000baseT1.PcApp.Views.Windows
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public string VersionInfo => $"Version {Assembly.GetExecutingAssembly().GetName().Version}";

        public AboutWindow()
        {
            InitializeComponent();
            // Self-binding lets the markup bind to VersionInfo.
            DataContext = this;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Without UseShellExecute, Process.Start would treat the URI as an executable path and
            // fail.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
