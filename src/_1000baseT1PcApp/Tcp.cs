/*
 * Talks a framed binary protocol to the device over TCP. Connect opens a socket to a host:port
 * address and starts a background read loop. That loop buffers incoming bytes, cuts out complete
 * frames and raises ResponseReceived with each frame's ID and payload. SendCommand builds frames
 * in the same layout. The loop ends when the peer closes, when Disconnect closes the client, or
 * when a read fails, and then it raises Disconnected.
 */
using Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace _1000baseT1PcApp
{
    class Tcp : IPort
    {
        /// <summary>
        /// Valid only after Connect has created the client.
        /// </summary>
        public bool IsConnected => client.Connected;
        public string PortName => "tcp";

        public event EventHandler TransmittingFailed;
        public event EventHandler<DataEventArgs> ResponseReceived;
        public event EventHandler<EventArgs> Disconnected;

        private TcpClient client;
        private CancellationTokenSource cts = new CancellationTokenSource();

        private const int MinMsgLength = 6; // start id length dataLength checksum stop

        public Tcp()
        {
        }

        public async Task Connect(string address)
        {
            // The address must have the form host:port, and the port text is parsed as an integer.
            var split = address.Split(':');
            client = new TcpClient();
            cts = new CancellationTokenSource();

            // Waits up to one second; the connect itself is not cancelled, it is only left to
            // finish in the background. A connect that fails sooner throws its error here.
            var cancelTask = Task.Delay(1000);
            var connectTask = client.ConnectAsync(split[0], int.Parse(split[1]));
            await Task.WhenAny(connectTask, cancelTask);
            if (cancelTask.IsCompleted) throw new Exception("Timed out");
            await connectTask;

            // Run is not awaited, so Connect returns while the read loop keeps going.
            Run();
        }

        private async void Run()
        {
            await Task.Delay(10);
            var buffer = new byte[256];
            var rawData = new List<byte>();

            // Run is async void, so errors are handled here: any exception other than
            // ObjectDisposedException is shown in a message box. Disconnected is raised after
            // every exit from the loop.
            try
            {
                while (true)
                {
                    int len = await client.GetStream().ReadAsync(buffer, 0, buffer.Length, cts.Token);
                    if (len == 0) break;
                    rawData.AddRange(buffer.Take(len));

                    // The frame layout is STX, ID, two length bytes in host byte order, payload,
                    // checksum, ETX. Any bytes before the first STX are skipped.
                    while (rawData.Count >= 3)
                    {
                        int startIndex = rawData.IndexOf(RS232.Frame.STX);
                        // At least start byte, ID and both length bytes are needed before parsing.
                        if (startIndex == -1 || rawData.Count - startIndex < 4) break;

                        var msg = rawData.Skip(startIndex).ToArray();
                        byte id = msg[1];
                        ushort dataLength = BitConverter.ToUInt16(msg, 2);

                        // This is the index of the ETX byte. For a 2-byte payload it is 4 + 2 + 1
                        // = 7, so at least 8 bytes from STX onward must have arrived.
                        int endIndex = (MinMsgLength - 2) + dataLength + 1;
                        // The frame is not complete yet, so the loop waits for more bytes.
                        if (msg.Length <= endIndex) break;
                        if (msg[endIndex] != RS232.Frame.ETX)
                        {
                            // A missing ETX means the buffer is out of step with the frames, so
                            // everything buffered is dropped.
                            rawData.Clear();
                            break;
                        }

                        // The payload handed on starts after the four header bytes and excludes
                        // the checksum and ETX.
                        this.ResponseReceived?.Invoke(this, new DataEventArgs((MessageID)id, msg.Skip(4).Take(dataLength).ToArray(), null, 0, false, null));
                        rawData.RemoveRange(0, endIndex + startIndex);
                    }
                }
            }
            catch (ObjectDisposedException) { }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Disconnected", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
            }
            this.Disconnected?.Invoke(this, EventArgs.Empty);
        }

        public void Connect(BaudRate baudRate)
        {
            throw new NotSupportedException();
        }

        public void Disconnect()
        {
            client.Close();
            cts.Cancel();
        }

        public void ReadHW()
        {
            throw new NotSupportedException();
        }

        public void ReadSN()
        {
            throw new NotSupportedException();
        }

        public void ReadStatus()
        {
            throw new NotSupportedException();
        }

        public void ReadSW()
        {
            throw new NotSupportedException();
        }

        public void SendCommand(MessageID id, byte[] data)
        {
            try
            {
                var msg = new List<byte>();
                msg.Add(RS232.Frame.STX);
                msg.Add((byte)id);
                msg.AddRange(BitConverter.GetBytes((ushort)data.Length));
                msg.AddRange(data);
                // The checksum is the ID plus the payload length plus all payload bytes, truncated
                // to one byte: ID 0x10 with {1, 2} gives 0x15.
                msg.Add((byte)((int)id + data.Length + data.Sum(x => x)));
                msg.Add(RS232.Frame.ETX);
                client.GetStream().Write(msg.ToArray(), 0, msg.Count);
            }
            catch (Exception)
            {
                // Any send failure closes the connection, which also ends the read loop in Run.
                this.Disconnect();
            }
        }

        public void SendCommand(MessageID id)
        {

            throw new NotSupportedException();
        }

        public void SendData(int id, byte[] data)
        {
        }

        public void StartChannel(int id)
        {
            throw new NotSupportedException();
        }
    }
}
