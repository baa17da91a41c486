using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using TorvoTo._1000baseT1.Api.Connection.Ports;
using TorvoTo._1000baseT1.Api.RequestMessages;
using TorvoTo._1000baseT1.Api.ResponseMessages;
using Xunit;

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
            while (!condition())
            {
                if (watch.Elapsed > Timeout)
                {
                    throw new TimeoutException();
                }
                Thread.Sleep(10);
            }
        }

        public static T Next<T>(this BlockingCollection<T> items)
        {
            if (!items.TryTake(out T item, Timeout))
            {
                throw new TimeoutException();
            }
            return item;
        }

        /// <summary>
        /// Sends the request and takes the next message from the device, of the type expected.
        /// </summary>
        public static T Ask<T>(this IPort port, BlockingCollection<ResponseMessage> responses, RequestMessage request)
            where T : ResponseMessage
        {
            request.SendTo(port);
            return Assert.IsType<T>(responses.Next());
        }
    }
}
