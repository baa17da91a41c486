/*
 * Serial transport for frames laid out as STX, ID, length, data, checksum and ETX. Connect opens
 * the port and starts a background parsing thread. The DataReceived handler copies each chunk of
 * input into a blocking queue, and the thread appends the chunks to a buffer, cuts out complete
 * frames, cancels the matching reply timer and raises ResponseReceived. SendCommand writes a frame
 * and arms the base class's reply timer, and Disconnect cancels and joins the thread before it
 * closes the port. IsLengthTwoBytes selects a one- or two-byte length field for both sending and
 * receiving.
 */
using NLog;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace Driver
{
    public class RS232 : Port, IPort
    {
        private const byte LengthByteID = 1;

        public bool IsLengthTwoBytes { get; set; } = false;

        private SerialPort serialPort;
        private byte[] buffer;
        private BlockingCollection<byte[]> receivedData;
        private Thread parsingThread;
        private CancellationTokenSource cancellationTokenSource;
        private string portName;

        public event EventHandler<DataEventArgs> ResponseReceived;

        public bool IsConnected => serialPort.IsOpen;
        public string PortName => portName;

        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        private Stopwatch sw = new Stopwatch();

        public RS232(string portName)
        {
            this.serialPort = new SerialPort(portName);
            this.portName = portName;
            // Writes that cannot finish within 1000 ms throw TimeoutException.
            this.serialPort.WriteTimeout = 1000;
            // The ConcurrentQueue hands chunks from the serial event thread to the parsing thread
            // in the order they were added.
            receivedData = new BlockingCollection<byte[]>(new ConcurrentQueue<byte[]>());
            InvokePropertyChanged("IsConnected");
        }

        public void Connect(BaudRate baudRate)
        {
            try
            {
                // Bytes left from an earlier session are dropped so they cannot merge with new
                // frames.
                buffer = new byte[0];
                receivedData.Clear();
                var attr = baudRate.GetAttributeOfType<System.ComponentModel.DataAnnotations.DisplayAttribute>();
                // The speed comes from the DisplayAttribute Name of the BaudRate value. A missing
                // attribute or a non-numeric name throws here and is caught below.
                serialPort.BaudRate = int.Parse( attr.Name);
                serialPort.ReadBufferSize = 0x4000;
                serialPort.Open();
                // Clears whatever the driver already held before the handler is attached.
                serialPort.DiscardInBuffer();
                serialPort.DiscardOutBuffer();
                serialPort.DataReceived += InvokeOnData;
                // Starts the clock that Parsing uses to detect gaps between chunks.
                sw.Start();
                InvokePropertyChanged("IsConnected");
                cancellationTokenSource = new CancellationTokenSource();
                parsingThread = new Thread(()=>Parsing());
                parsingThread.IsBackground = true;
                parsingThread.Start();
                logger.Info($"{serialPort.PortName} Opened(BaudRate:{baudRate})");
            }
            catch (Exception e)
            {
                // Failures are only logged and never rethrown, so callers have to check
                // IsConnected.
                logger.Info($"{serialPort.PortName} Failed to open (BaudRate:{baudRate}). {e.Message}");
            }
        }

        private void Parsing()
        {
            while (!cancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    // Blocks until a chunk arrives. Cancellation throws
                    // OperationCanceledException, which the empty catch absorbs so that the loop
                    // condition can end the thread.
                    byte[] result = receivedData.Take(cancellationTokenSource.Token);
                    // A gap of more than 500 ms since the previous chunk marks any partial frame
                    // as stale, so it is dropped before the new bytes are appended.
                    if (sw.ElapsedMilliseconds > 500)
                    {
                        buffer = new byte[0];
                    }
                    sw.Restart();
                    buffer = buffer.Concat(result).ToArray();
                    // Fewer than four bytes cannot yield a frame, since the shortest one needs
                    // STX, ID, a one-byte length of zero and the checksum. The loop keeps
                    // extracting frames until FindFrame reports that none is complete, then keeps
                    // the remainder it returns.
                    while (buffer.Length >= 4)
                    {
                        if (!FindFrame(buffer, out var outbuffer))
                        {
                            buffer = outbuffer;
                            break;
                        }
                        else
                        {
                            buffer = outbuffer;
                        }
                    }

                }
                catch
                {

                }
            }
        }

        private void InvokeOnData(object sender, SerialDataReceivedEventArgs e)
        {
            if(!serialPort.IsOpen)
            {
                return;
            }

            // Reads exactly the bytes pending at this moment and queues them as one chunk.
            var bytesToRead = serialPort.BytesToRead;
            if (bytesToRead < 1)
                return;

            byte[] data = new byte[bytesToRead];
            
            try
            {
                serialPort.Read(data, 0, bytesToRead);
            }
            catch (ObjectDisposedException)
            {
                // Disconnect emptied the input and closed the port while this read waited.
                return;
            }
            receivedData.Add(data);
        }

        private bool FindFrame(byte[] data, out byte[] newbuffer)
        {
            int stxIndex = 0;
            bool findSTX = false;
            int etxIndex = 0;
            try
            {
                // Bytes before the first STX are dropped from the returned buffer.
                for (int i = 0; i < data.Length; i++)
                {
                    if (data[i] == Frame.STX)
                    {
                        stxIndex = i;
                        findSTX = true;
                        break;
                    }
                }

                if(!findSTX)
                {
                    // With no STX anywhere, the whole buffer is discarded.
                    newbuffer = new byte[0];
                    return false;
                }

                var extraLengthBytes = IsLengthTwoBytes ? 1 : 0;
                // The length field must be present before it can be read. Until then, the bytes
                // from STX onward are kept to wait for more input.
                if (stxIndex + 3 + extraLengthBytes > data.Length)
                {
                    newbuffer = data.SubArray(stxIndex, data.Length - stxIndex);
                    return false;
                }
                // In two-byte mode, GetBytes writes the low byte first, and BitConverter reads it
                // that way on little-endian hosts.
                var length = IsLengthTwoBytes ? BitConverter.ToUInt16(data, stxIndex + 2) : data[stxIndex + 2];
                // This index lands on the checksum: with STX at 0 and a one-byte length of 2, it
                // is 5, right after STX, ID, the length byte and two data bytes.
                etxIndex =  stxIndex + length + 3 + extraLengthBytes;


                if (etxIndex < data.Length)
                {
                    // The slice runs from STX through the checksum (length + 4 bytes, or one more
                    // with a two-byte length). The Frame constructor appends ETX to RawData
                    // itself.
                    Frame frame = new Frame(data.SubArray(stxIndex, length + 4 + extraLengthBytes), IsLengthTwoBytes);
                    ResolveFrame(frame);
                    // The buffer resumes at the byte after the checksum, the expected ETX. That
                    // byte is not checked here and is skipped by the next STX scan.
                    newbuffer = data.SubArray(etxIndex + 1, data.Length - etxIndex - 1);
                    return true;
                }
                else
                {
                    newbuffer = data.SubArray(stxIndex, data.Length - stxIndex);
                    return false;
                }
            }
            catch
            {
                // Any exception empties the whole buffer, including a checksum mismatch thrown by
                // Frame or an exception from a ResponseReceived handler.
                newbuffer = new byte[0];
                return false;
            }
        }

        private void ResolveFrame(Frame frame)
        {
            // The oldest pending timeout for this ID is cancelled before listeners see the reply.
            RemoveTimer(frame.ID);
            ResponseReceived?.Invoke(this, new DataEventArgs(frame.ID, frame.Data, null, 0, false, frame.RawData));
        }

        public void StartChannel(int id)
        {
            throw new NotSupportedException();
        }

        public void SendCommand(MessageID id, byte[] data)
        {
            var frame = new Frame(id, data);
            byte[] bytes = frame.GetBytes(IsLengthTwoBytes);
            // Throws if the port is closed or the write times out. The timer is armed only after
            // the write returns.
            serialPort.Write(bytes, 0, bytes.Length);
            AddTimer(id);
        }

        public void Disconnect()
        {
            if (serialPort.IsOpen)
            {
                // Discarding is only valid on an open port.
                serialPort.DiscardInBuffer();
                serialPort.DiscardOutBuffer();
            }
            // Cancelling wakes the parser's blocking Take, and Join waits for the thread to finish
            // before the queue is emptied and the port closed. Both calls are null-safe if Connect
            // never started them.
            cancellationTokenSource?.Cancel();
            parsingThread?.Join();
            receivedData.Clear();
            serialPort.DataReceived -= InvokeOnData;
            serialPort.Close();
            // Pending reply timers are disposed, so no ResponseTimeout follows a disconnect.
            ClearTimers();
            logger.Info(serialPort.PortName + " Closed");
            sw.Stop();
            InvokePropertyChanged("IsConnected");
        }

        public void ReadSN()
        {
            // Unlike SendCommand, these reads arm no reply timer, so no ResponseTimeout is raised
            // for them.
            Frame frame = new Frame(MessageID.READ_SN, new byte[0]);
            byte[] bytes = frame.GetBytes(IsLengthTwoBytes);
            serialPort.Write(bytes, 0, bytes.Length);
        }

        public void ReadHW()
        {
            Frame frame = new Frame(MessageID.READ_HW_INFO, new byte[0]);
            byte[] bytes = frame.GetBytes(IsLengthTwoBytes);
            serialPort.Write(bytes, 0, bytes.Length);
        }

        public void ReadSW()
        {
            Frame frame = new Frame(MessageID.READ_SW_INFO, new byte[0]);
            byte[] bytes = frame.GetBytes(IsLengthTwoBytes);
            serialPort.Write(bytes, 0, bytes.Length);
        }

        public void ReadStatus()
        {

        }

        public override string ToString()
        {
            return this.PortName;
        }

        public void SetIDs(uint rx, uint tx)
        {
            throw new NotSupportedException();
        }

        public event EventHandler TransmittingFailed;



        public void SendCommand(MessageID id)
        {
            SendCommand(id, new byte[0]);
        }

        public void SendData(int id, byte[] data)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// In-memory frame. CheckSum and Length are recomputed from ID and Data on every read
        /// rather than stored.
        /// </summary>
        public class Frame
        {
            public const byte STX = 0x02;
            public const byte ETX = 0x03;
            public ushort Length => (ushort)(Data.Length);
            public MessageID ID { get; set; }
            public byte[] Data { get; set; }
            /// <summary>
            /// Sums the ID, both length bytes and every data byte, keeping the low eight bits: ID
            /// 0x10 with data {1, 2} gives 0x10 + 2 + 0 + 3 = 0x15.
            /// </summary>
            public byte CheckSum => (byte)((byte)ID + (byte)(Length)+(byte)(Length >> 8) + Data.Sum(x => x));
            public byte[] RawData { get; set; }

            public Frame(byte[] data , bool isLengthTwoBytes  =  false)
            {
                RawData = data.Append(ETX).ToArray();
                int index = 0;
                // The leading STX byte is skipped without being checked.
                byte _ = data[index++];
                ID = (MessageID)data[index++];
                int length = 0;
                if (isLengthTwoBytes)
                {
                    length = BitConverter.ToUInt16(data, index);
                    index+=2;
                }
                else
                {
                    length = data[index++];
                }

                Data = new byte[length];
                for (int i = 0; i < length; i++)
                {
                    Data[i] = data[index++];
                }
                // The byte after the payload must be the checksum. A mismatch throws
                // InvalidDataException, which FindFrame catches.
                byte checksum = data[index];
                if (checksum != CheckSum)
                    throw new System.IO.InvalidDataException($"Checksum {checksum} does not match {CheckSum}.");
            }


            public Frame(MessageID id, byte[] data)
            {
                ID = id;
                Data = data;
            }

            public byte[] GetBytes(bool isLengthTwoBytes = false)
            {
                int index = 0;
                byte[] bytes;
                if(isLengthTwoBytes)
                {
                    // A two-byte length needs six framing bytes (STX, ID, length low, length high,
                    // checksum, ETX); one length byte needs five.
                    bytes = new byte[Data.Length + 6];
                    bytes[index++] = STX;
                    bytes[index++] = (byte)ID;
                    bytes[index++] = (byte)(Length);
                    bytes[index++] = (byte)(Length >> 8);
                    foreach (var item in Data)
                    {
                        bytes[index++] = item;
                    }
                    bytes[index++] = CheckSum;
                    bytes[index++] = ETX;
                }
                else
                {
                    bytes = new byte[Data.Length + 5];
                    bytes[index++] = STX;
                    bytes[index++] = (byte)ID;
                    bytes[index++] = (byte)(Length);
                    foreach (var item in Data)
                    {
                        bytes[index++] = item;
                    }
                    bytes[index++] = CheckSum;
                    bytes[index++] = ETX;
                }


                return bytes;
            }

            public override string ToString()
            {
                // The doubled braces print literal braces around each value.
                return $"ID:{{{ID}}}, LEN: {{{Length}}}, DATA: {{{string.Join(",", Data)}}}, CHKSUM: {{{CheckSum}}}";
            }
        }
    }
}
