/*
 * Collects Trace output and unhandled-exception text into an observable list. Each entry is added
 * through the WPF dispatcher, so a bound view is updated on its own thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;

namespace _1000baseT1PcApp
{
    public class OutputListener : TraceListener
    {
        public ObservableCollection<string> Logs { get; } = new ObservableCollection<string>();

        public OutputListener()
        {
            // Registering here means every instance receives all Trace output, and each Write call
            // becomes its own entry.
            Trace.Listeners.Add(this);

            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                WriteLine(e.ExceptionObject.ToString());
            };
        }

        public override void Write(string message)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                Logs.Add(message);
            });
        }

        public override void WriteLine(string message)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                Logs.Add(message);
            });
        }

    }
}
