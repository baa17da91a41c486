using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using TorvoTo._1000baseT1.PcApp.Misc;
using TorvoTo._1000baseT1.PcApp.Models;

// The virtual CAN bus is one per process: tests that use it must not run side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Two linked pseudo terminals made by socat: what is written to one end is read at the other.
    /// </summary>
    public sealed class PtyPair : IDisposable
    {
        private readonly Process socat;
        private readonly string folder = Directory.CreateTempSubdirectory("pty").FullName;

        public string A => Path.Combine(folder, "A");
        public string B => Path.Combine(folder, "B");

        /// <summary>
        /// A serial port raises its data events on the thread pool, and RS232 drops a partial
        /// frame whose rest comes 500 ms later: a pool that waits before it adds a thread must
        /// not hold them back.
        /// </summary>
        static PtyPair()
        {
            ThreadPool.SetMinThreads(16, 16);
        }

        public PtyPair()
        {
            socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={A} pty,raw,echo=0,link={B}"));
            Helpers.WaitUntil(() => File.Exists(A) && File.Exists(B));
        }

        public void Dispose()
        {
            socat.Kill();
            socat.WaitForExit();
            Directory.Delete(folder, true);
        }
    }

    public static class Helpers
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

        public static void WaitUntil(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!Holds(condition))
            {
                if (watch.Elapsed > Timeout)
                {
                    throw new TimeoutException();
                }
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// A collection that another thread adds to may change while it is read: then it is read
        /// again.
        /// </summary>
        private static bool Holds(Func<bool> condition)
        {
            try
            {
                return condition();
            }
            catch (Exception e) when (e is InvalidOperationException or ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Waits until the app has logged the message and returns the log entry.
        /// </summary>
        public static LogMessage Logged(this MainViewModel model, string message)
        {
            LogMessage logged = null;
            WaitUntil(() => (logged = model.LogMessages.ToArray().LastOrDefault(m => m.Message == message)) != null);
            return logged;
        }

        public static T Next<T>(this BlockingCollection<T> items)
        {
            if (!items.TryTake(out T item, Timeout))
            {
                throw new TimeoutException();
            }
            return item;
        }
    }
}
