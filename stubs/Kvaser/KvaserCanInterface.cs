// Stand-in for one channel of the Kvaser CAN adapter: a handle on one in-process virtual bus.
// A frame sent on a connected handle reaches every other connected handle, as a CanFrame with a
// timestamp, on that handle's listener thread (never on the sender's thread).
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using TorvoTo.InterfaceDrivers.Common;

namespace TorvoTo.InterfaceDrivers.Kvaser
{
    public class KvaserCanInterface : IInterface
    {
        private static readonly object busLock = new object();
        private static readonly List<KvaserCanInterface> bus = new List<KvaserCanInterface>();
        private static readonly Stopwatch busClock = Stopwatch.StartNew();

        private BlockingCollection<CanFrame> received;
        private Thread listener;

        public event FrameReceivedDelegate FrameReceived;

        public bool IsConnected { get; private set; }
        public bool IsOpen { get; private set; }
        public string Name => $"Virtual CAN channel {ChannelID}";
        public int ChannelID { get; }
        public long SerialNumber => 0;
        public InterfaceConfigBase Configuration { get; set; } = new CanInterfaceConfig();

        public KvaserCanInterface(int channelID)
        {
            ChannelID = channelID;
        }

        public InterfaceResult Open()
        {
            if (IsOpen)
            {
                return InterfaceResult.ÏnterfaceAlreadyOpened;
            }
            IsOpen = true;
            return InterfaceResult.OK;
        }

        public InterfaceResult Close()
        {
            if (IsConnected)
            {
                Disconnect();
            }
            IsOpen = false;
            return InterfaceResult.OK;
        }

        /// <summary>
        /// Goes bus-on and starts the listener thread that raises FrameReceived.
        /// </summary>
        public InterfaceResult Connect()
        {
            if (!IsOpen)
            {
                return InterfaceResult.InterfaceNotOpened;
            }
            if (IsConnected)
            {
                return InterfaceResult.InterfaceAlreadyConnected;
            }

            var queue = new BlockingCollection<CanFrame>();
            received = queue;
            listener = new Thread(() => Listen(queue)) { IsBackground = true, Name = Name };
            listener.Start();
            lock (busLock)
            {
                bus.Add(this);
            }
            IsConnected = true;
            return InterfaceResult.OK;
        }

        public InterfaceResult Disconnect()
        {
            if (!IsConnected)
            {
                return InterfaceResult.InterfaceNotConnected;
            }
            IsConnected = false;
            // Not waiting: the listener may be in a handler that waits for the caller's thread.
            TerminateListener(false);
            return InterfaceResult.OK;
        }

        /// <summary>
        /// Takes the handle off the bus and ends its listener thread; with wait, returns once the
        /// thread has stopped (unless called on it).
        /// </summary>
        public void TerminateListener(bool wait)
        {
            lock (busLock)
            {
                bus.Remove(this);
            }
            received?.CompleteAdding();
            if (wait && listener != null && listener != Thread.CurrentThread)
            {
                listener.Join();
            }
        }

        /// <summary>
        /// Puts a copy of the frame, stamped in microseconds since the bus started, into the queue
        /// of every other connected handle.
        /// </summary>
        public InterfaceResult TransmitFrame(FrameBase frame, bool silent = false)
        {
            if (!IsConnected)
            {
                return InterfaceResult.InterfaceNotConnected;
            }

            var sent = (CanFrame)frame;
            long time = (long)busClock.Elapsed.TotalMicroseconds;
            lock (busLock)
            {
                foreach (var other in bus)
                {
                    if (other == this)
                    {
                        continue;
                    }
                    var copy = new CanFrame(sent.Identifier, (byte[])sent.Data.Clone(), time, 0)
                    {
                        IsExtended = sent.IsExtended,
                        IsRemote = sent.IsRemote
                    };
                    other.received.TryAdd(copy);
                }
            }
            return InterfaceResult.OK;
        }

        public InterfaceResult TransmitWriteSync()
        {
            return IsConnected ? InterfaceResult.OK : InterfaceResult.InterfaceNotConnected;
        }

        private void Listen(BlockingCollection<CanFrame> queue)
        {
            foreach (var frame in queue.GetConsumingEnumerable())
            {
                FrameReceived?.Invoke(frame);
            }
        }
    }
}
