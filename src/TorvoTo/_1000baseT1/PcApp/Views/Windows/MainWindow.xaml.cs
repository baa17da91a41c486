using TorvoTo._1000baseT1.PcApp.Models;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace TorvoTo._1000baseT1.PcApp.Views.Windows
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Null until a MainViewModel is set as DataContext. Until then the handlers do nothing.
        /// </summary>
        private MainViewModel? Model => DataContext as MainViewModel;
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Event handler for main window closing event. Used to save last configured settings.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event data containing if closing is cancelled.</param>
        private void OnMainWindowClosing(object sender, CancelEventArgs e)
        {
            // Runs before the window is gone. e.Cancel is never set, so saving never blocks
            // closing.
            Model?.SavePersistentData();
        }

        /// <summary>
        /// Event handler for 'About' button clicked event. Shows version and credits information.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event data.</param>
        private void OpenAboutWindowButton_Click(object sender, RoutedEventArgs e)
        {
            // Owner keeps the dialog above the main window. ShowDialog blocks until the dialog is
            // closed.
            var aboutWindow = new AboutWindow { Owner = this };
            aboutWindow.ShowDialog();
        }
    }
}
