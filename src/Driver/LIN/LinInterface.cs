/*
 * Drives one channel of the linlib library: opening it as master or slave, putting the bus on with
 * the configured bitrate and checksum, polling received frames on a background task and sending a
 * schedule table in a cycle from a periodic timer. The constructor initializes the library and
 * creates the timer. Open must come before Connect, because every later call uses the handle Open
 * stores. Connect sets the bitrate, turns the bus on and sets up LIN, then starts the receive
 * loop. Transmit sends nothing until Connect succeeds. Disconnect cancels the loop and takes the
 * bus off, and Close and Unload release the handle and the library.
 */
using linlibCLSNET;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Driver.LIN
{
    public class LinInterface
    {
        public bool IsConnected => _isConnected;
        /// <summary>
        /// Defaults to true, so the schedule table is worked through on every timer tick as soon as
        /// it holds items.
        /// </summary>
        public bool IsSending { get; set; } = true;
        /// <summary>
        /// The timer receives this value as a copy when it is constructed. Changing it later alters
        /// only the delay counting in TimerTick, not the period already handed to the timer.
        /// </summary>
        public int TimerTickMillis { get; set; } = 10;
        public LinInterfaceConfig Configuration { get; private set; } = new LinInterfaceConfig();
        public LinScheduleTable ScheduleTable { get; private set; } = new LinScheduleTable();

        private int _channel;
        private int _handle;
        private bool _isConnected;
        /// <summary>
        /// Replaced on each Connect, and the receive loop's exception handler cancels whichever
        /// source this field holds at that moment.
        /// </summary>
        private CancellationTokenSource cancelTknSrc;
        private CancellationToken cancelTkn;
        public event FrameReceivedDelegate FrameReceived;
        public event FrameSentDelegate FrameSent;
        /// <summary>
        /// A public field, called on the receive thread for each read status other than OK and
        /// ERR_NOMSG.
        /// </summary>
        public Action<Linlib.LinStatus> ReadError;

        public LinInterface(int channel)
        {
            _channel = channel;
            cancelTknSrc = new CancellationTokenSource();
            cancelTkn = cancelTknSrc.Token;

            // Unload is the matching call that releases the library.
            Linlib.linInitializeLibrary();

            // TimerTickMillis is still its default of 10 here, because object initializers run
            // only after the constructor.
            timer = new AccurateTimer(null, TimerTick, TimerTickMillis);
        }

        private AccurateTimer timer;
        private LinScheduleTableItem previousScheduleItem = null;
        /// <summary>
        /// Milliseconds counted since the last send, reset to 0 each time an item goes out.
        /// </summary>
        int delayTick;

        private void TimerTick()
        {
            if (IsSending && ScheduleTable.Items.Count > 0)
            {
                // A new item is sent once the delay counted up to this tick reaches the previous
                // item's DelayAfterMiliseconds; the first item goes out at once. With a 10 ms tick
                // and a 25 ms delay, the next frame leaves on the third tick after the previous
                // one, 30 ms later.
                if (previousScheduleItem == null || delayTick + TimerTickMillis >= previousScheduleItem.DelayAfterMiliseconds)
                {
                    delayTick = 0;
                    var scheduleItem = ScheduleTable.Items[ScheduleTable.CurrentIndex];
                    Transmit(scheduleItem.Frame);
                    // The item just sent holds the delay that must pass before the next item is
                    // sent.
                    previousScheduleItem = scheduleItem;
                    FrameSent?.Invoke(scheduleItem.Frame.Id, scheduleItem.Frame.Data);
                    // Wraps to 0 after the last item so the table repeats; with three items the
                    // order is 0, 1, 2, 0 and so on.
                    if (++ScheduleTable.CurrentIndex >= ScheduleTable.Items.Count)
                        ScheduleTable.CurrentIndex = 0;
                }
                else
                {
                    delayTick += TimerTickMillis;
                }
            }
        }

        public bool Open()
        {
            int mode;
            // Mode is read only here, so a change to Configuration.Mode takes effect at the next
            // Open.
            if (Configuration.Mode == LinInterfaceConfig.LinMode.Master)
                mode = Linlib.LIN_MASTER;
            else
                mode = Linlib.LIN_SLAVE;

            // A negative handle means the open failed, and the value is kept for every later
            // library call.
            _handle = Linlib.linOpenChannel(_channel, mode);
            if (_handle >= 0)
                return true;
            else
                return false;
        }

        public bool Close()
        {
            return Linlib.linClose(_handle) == Linlib.LinStatus.OK;
        }

        public bool Connect()
        {
            // A second Connect without a Disconnect returns false and leaves the running receive
            // loop untouched.
            if (_isConnected) return false;

            // Each step stops at the first status that is not OK, so _isConnected stays false and
            // no receive loop starts.
            var res = Linlib.linSetBitrate(_handle, Configuration.BaudRate);
            if (res != Linlib.LinStatus.OK)
                return false;

            res = Linlib.linBusOn(_handle);
            if (res != Linlib.LinStatus.OK)
                return false;

            // Zero means classical checksum and fixed length; Enhanced together with
            // VariableDataLength ORs both library flags in.
            uint opMode = 0;
            if (Configuration.Checksum == LinInterfaceConfig.ChecksumType.Enhanced)
                opMode |= (uint)Linlib.LIN_ENHANCED_CHECKSUM;
            if (Configuration.VariableDataLength)
                opMode |= (uint)Linlib.LIN_VARIABLE_DLC;

            res = Linlib.linSetupLIN(_handle, opMode, Configuration.BaudRate);
            if (res != Linlib.LinStatus.OK)
                return false;

            // A fresh source is made per Connect, since a source cancelled by an earlier
            // Disconnect cannot be reset.
            cancelTknSrc = new CancellationTokenSource();
            cancelTkn = cancelTknSrc.Token;
            // Held in a local so the task keeps this Connect's token even after the field is
            // replaced.
            var loopTkn = cancelTkn;
            Task.Factory.StartNew(() => ReceiveTask(loopTkn), loopTkn, TaskCreationOptions.LongRunning, TaskScheduler.Current);

            // Set only once every setup step has passed, and the transmit methods check this flag
            // before calling the library.
            _isConnected = true;

            return true;
        }

        public bool Disconnect()
        {
            // _isConnected is cleared whether or not linBusOff succeeds; only the return value
            // reports the bus-off result.
            cancelTknSrc.Cancel();

            _isConnected = false;

            return Linlib.linBusOff(_handle) == Linlib.LinStatus.OK;
        }

        /// <summary>
        /// Polls for frames with a 50 ms wait, so cancellation is noticed within about that time.
        /// Runs on its own long-running task and raises FrameReceived on that thread. It watches
        /// the token of the Connect that started it, so a later Connect does not keep it running.
        /// </summary>
        private void ReceiveTask(CancellationToken cancelTkn)
        {
            uint msgId = 0;
            // Reused for every read and overwritten each time; 8 bytes is the largest LIN data
            // field.
            var data = new byte[8];
            uint dataLen = 0;
            uint flags = 0;
            var timeOut = 50u;

            while (!cancelTkn.IsCancellationRequested)
            {
                var info = new Linlib.LinMessageInfo();
                try
                {
                    var status = Linlib.linReadMessageWait(_handle, ref msgId, data, ref dataLen, ref flags, info, timeOut);
                    if (status == Linlib.LinStatus.OK)
                    {
                        LinFrame frame = new LinFrame();

                        // The length comes from the library's reported data length for this read.
                        frame.Length = (byte)dataLen;
                        frame.Timestamp = info.timestamp;

                        // IDs 0 to 63 are the six-bit LIN identifiers; any larger value leaves Id
                        // unset and marks the frame as an error frame.
                        if (msgId < 64)
                            frame.Id = (byte)msgId;
                        else
                            frame.IsErrorFrame = true;

                        frame.Checksum = info.checkSum;
                        // Copies only the dataLen bytes received, so frame.Data must hold at least
                        // that many.
                        Array.Copy(data, frame.Data, dataLen);
                        frame.Info = info;

                        // Tx wins if both flags are set; with neither flag, Direction keeps the
                        // frame's initial value.
                        if ((flags & Linlib.LIN_TX) != 0)
                            frame.Direction = LinFrame.DirectionType.Tx;
                        else if ((flags & Linlib.LIN_RX) != 0)
                            frame.Direction = LinFrame.DirectionType.Rx;

                        frame.FlagsInt = flags;

                        // Each library error flag maps to one LinFrameFlags bit, while FlagsInt
                        // keeps the raw value.
                        if ((flags & Linlib.LIN_BIT_ERROR) != 0)
                            frame.Flags |= LinFrame.LinFrameFlags.BitError;
                        if ((flags & Linlib.LIN_CSUM_ERROR) != 0)
                            frame.Flags |= LinFrame.LinFrameFlags.ChecksumError;
                        if ((flags & Linlib.LIN_PARITY_ERROR) != 0)
                            frame.Flags |= LinFrame.LinFrameFlags.ParityError;
                        if ((flags & Linlib.LIN_SYNCH_ERROR) != 0)
                            frame.Flags |= LinFrame.LinFrameFlags.SyncError;
                        if ((flags & Linlib.LIN_NODATA) != 0)
                            frame.Flags |= LinFrame.LinFrameFlags.NoData;

                        // Any error flag makes an error frame, and only a frame without one can be
                        // a wakeup frame; for example, flags holding LIN_NODATA and
                        // LIN_WAKEUP_FRAME give an error frame.
                        if ((flags & (Linlib.LIN_CSUM_ERROR | Linlib.LIN_PARITY_ERROR | Linlib.LIN_BIT_ERROR | Linlib.LIN_SYNCH_ERROR | Linlib.LIN_NODATA)) != 0)
                            frame.IsErrorFrame = true;
                        else if ((flags & Linlib.LIN_WAKEUP_FRAME) != 0)
                            frame.IsWakeuprame = true;

                        // Handlers run before the next read begins, so a slow handler delays
                        // polling.
                        FrameReceived?.Invoke(frame);
                    }
                    else if (status != Linlib.LinStatus.ERR_NOMSG)
                    {
                        // ERR_NOMSG only means the 50 ms wait passed without a frame, so it is not
                        // reported.
                        ReadError?.Invoke(status);
                    }
                }
                catch (Exception)
                {
                    // The loop ends here: IsConnected then tells that no more frames arrive.
                    cancelTknSrc.Cancel();
                    _isConnected = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Each frame type maps to one library call, and the call's status is turned into true only
        /// for OK. A frame of any other type, or any frame while disconnected, returns false.
        /// </summary>
        public bool Transmit(LinFrame frame)
        {
            if (_isConnected)
            {
                switch (frame.FrameType)
                {
                    case LinFrame.LinFrameType.MasterRequest:
                        return Linlib.linRequestMessage(_handle, frame.Id) == Linlib.LinStatus.OK;
                    case LinFrame.LinFrameType.MasterResponse:
                        return Linlib.linWriteMessage(_handle, frame.Id, frame.Data, frame.Length) == Linlib.LinStatus.OK;
                    case LinFrame.LinFrameType.SlaveResponse:
                        return Linlib.linUpdateMessage(_handle, frame.Id, frame.Data, frame.Length) == Linlib.LinStatus.OK;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns ERR_NOINIT without calling the library while disconnected, so callers get a
        /// library status either way.
        /// </summary>
        public Linlib.LinStatus TransmitWakeup(uint count, uint interval)
        {
            if (_isConnected)
            {
                return Linlib.linWriteWakeup(_handle, count, interval);
            }

            return Linlib.LinStatus.ERR_NOINIT;
        }

        /// <summary>
        /// Clears the stored message for the frame's Id; only the Id of the frame is used.
        /// </summary>
        public Linlib.LinStatus TransmitClearSlaveResponse(LinFrame frame)
        {
            if (_isConnected)
            {
                return Linlib.linClearMessage(_handle, frame.Id);
            }

            return Linlib.LinStatus.ERR_NOINIT;
        }

        /// <summary>
        /// Releases the library that the constructor initialized.
        /// </summary>
        public void Unload()
        {
            Linlib.linUnloadLibrary();
        }

        public delegate void FrameReceivedDelegate(LinFrame frame);
        public delegate void FrameSentDelegate(int id, byte[] data);
    }

    public class LinInterfaceConfig
    {
        public enum LinMode { Master, Slave };
        public enum ChecksumType { Classical, Enhanced };

        public LinMode Mode { get; set; }
        public uint BaudRate { get; set; } = 19200;
        public ChecksumType Checksum { get; set; }
        public bool VariableDataLength { get; set; }
    }

    /// <summary>
    /// Enumeration and Items share one list, so items added through Items are seen by both the
    /// timer and foreach.
    /// </summary>
    public class LinScheduleTable : IEnumerable<LinScheduleTableItem>
    {
        public int CurrentIndex { get; set; }

        private List<LinScheduleTableItem> _items;
        public List<LinScheduleTableItem> Items { get => _items; set => _items = value; }

        public LinScheduleTable()
        {
            _items = new List<LinScheduleTableItem>();
        }

        #region IEnumerable Implementation
        public IEnumerator<LinScheduleTableItem> GetEnumerator() => _items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _items.GetEnumerator();
        #endregion
    }

    public class LinScheduleTableItem
    {
        public LinFrame Frame { get; set; }
        /// <summary>
        /// Counted in TimerTickMillis steps, so any value up to one tick, 0 included, lets the next
        /// item go out on the very next tick.
        /// </summary>
        public ushort DelayAfterMiliseconds { get; set; }
    }
}
