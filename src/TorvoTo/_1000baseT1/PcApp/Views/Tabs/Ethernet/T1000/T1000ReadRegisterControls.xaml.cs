/*
 * WPF panel whose button click asks the bound main view model to read a register value.
 */
using System.Windows;
using System.Windows.Controls;
using TorvoTo._1000baseT1.PcApp.Models;

namespace TorvoTo._1000baseT1.PcApp.Views.Tabs.Ethernet.T1000;

public partial class T1000ReadRegisterControls : UserControl
{
    /// <summary>
    /// Null when DataContext is unset or another type, so clicks then do nothing.
    /// </summary>
    private MainViewModel? Model => DataContext as MainViewModel;

    public T1000ReadRegisterControls()
    {
        InitializeComponent();
    }

    private void ReadT1000RegisterButton_Click(object sender, RoutedEventArgs e)
    {
        Model?.ReadT1000RegisterValue();
    }
}
