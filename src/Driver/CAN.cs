/*
 * Sends and receives text and binary commands over one Kvaser CAN channel, and flashes firmware
 * one line at a time. Each received non-error frame is decoded as ASCII into a shared input
 * buffer. The blocking SendString, SendStringFw and Response methods poll that buffer for a reply
 * ending in CR LF. The same frames are also raised as events: to an override handler if one is
 * attached, otherwise as responses when the identifier matches Rx_ID, or as plain data.
 * AttemptFlash wakes the device, switches to fixed identifiers, reads and checks the device info,
 * then uploads every line and disconnects.
 */
using TorvoTo.InterfaceDrivers.Common;
using TorvoTo.InterfaceDrivers.Kvaser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows;

namespace Driver
{
    public class CAN : Port, IPort
    {
        public event EventHandler TransmittingFailed;

        public event EventHandler<DataEventArgs> ResponseReceived;
        public event EventHandler<DataEventArgs> DataReceived;
        public event EventHandler<DataEventArgs> FrameReceivedOverride;

        public string PortName { get { return this.port.Name; } }
        public bool IsConnected { get { return this.port.IsConnected; } }
        public long KvaserSerialNumber { get { return port.SerialNumber; } }
        /// <summary>
        /// Defaults to 250 and is combined with DeviceId into both computed command identifiers.
        /// </summary>
        public uint ConfiguratorId { get; set; } = 250;
        public uint DeviceId { get; set; }
        public bool IsIdExtended { get; set; }

        public const int BASE_CMD_ID = 0x1C00_0000;
        /// <summary>
        /// Packs the two IDs into the low 16 bits above the base. With ConfiguratorId 250 (0xFA)
        /// and DeviceId 5, Rx_ID is 0x1C000000 + 0xFA00 + 5 = 0x1C00FA05, and Tx_ID swaps the two
        /// to give 0x1C0005FA. A non-null override replaces the computed value.
        /// </summary>
        public uint Rx_ID { get { return (RxIdOverride == null ? (BASE_CMD_ID + (ConfiguratorId << 8) + DeviceId) : RxIdOverride.GetValueOrDefault()); } }
        public uint Tx_ID { get { return (TxIdOverride == null ? (BASE_CMD_ID + (DeviceId << 8) + ConfiguratorId) : TxIdOverride.GetValueOrDefault()); } }

        /// <summary>
        /// AttemptFlashInternal sets both overrides and AttemptFlash's finally block clears them,
        /// so the computed IDs are back in use after a flash attempt.
        /// </summary>
        public uint? RxIdOverride { get; set; }
        public uint? TxIdOverride { get; set; }

        public const byte DEFAULT_SAMPLE_POINT = 85;

        private KvaserCanInterface port;
        /// <summary>
        /// The receive callback appends decoded frames to this buffer, and the request methods
        /// clear it before sending and poll it for CR LF.
        /// </summary>
        private string inputBuffer = "";

        public CAN(KvaserCanInterface kvaserCanInterface)
        {
            this.port = kvaserCanInterface;
            this.port.FrameReceived += this.OnFrameReceived;
        }

        private void OnFrameReceived(FrameBase frame)
        {
            CanFrame cf = frame as CanFrame;
            // Error frames are dropped before they reach the buffer or any event.
            if (cf.IsErrorFrame)
            {
                return;
            }

            string inputStr = Encoding.ASCII.GetString(frame.Data);
            // Once the buffer holds a line ending, the next frame starts a new buffer instead of
            // being appended. A reply that was never read is therefore replaced by the frame that
            // follows it.
            inputBuffer = inputBuffer.Contains('\n') ? inputStr : inputBuffer + inputStr;

            // An override handler receives every non-error frame and suppresses both other events.
            // The input buffer has already been updated by the time this runs.
            if (FrameReceivedOverride != null)
            {
                FrameReceivedOverride?.Invoke(this, new DataEventArgs(0, cf.Data, (long)cf.Timestamp.TotalMilliseconds, frame.Identifier, frame.IsErrorFrame));
                return;
            }

            // Shifting both sides left by 16 keeps only the low 16 bits, so only the two ID bytes
            // are compared. For Rx_ID 0x1C00FA05, any frame whose identifier ends in 0xFA05 counts
            // as a response.
            if ((frame.Identifier << 16) == (int)(this.Rx_ID << 16))
            {
                // The first data byte is read as the message ID, and the timer that SendCommand
                // started with AddTimer for it is removed. The remaining bytes are passed on with
                // that ID.
                MessageID mid = (MessageID)cf.Data[0];
                RemoveTimer(mid);

                ResponseReceived?.Invoke(this,
                    new DataEventArgs(mid, cf.Data.SubArray(1, cf.Data.Length - 1), (long)cf.Timestamp.TotalMilliseconds, frame.Identifier, frame.IsErrorFrame));
            }
            else
            {
                DataReceived?.Invoke(this,
                    new DataEventArgs(0, cf.Data, (long)cf.Timestamp.TotalMilliseconds, frame.Identifier, frame.IsErrorFrame));
            }
        }

        public string AttemptFlash(uint? deviceId, MSF msf, Action<int, int> progressUpdate)
        {
            try
            {
                return AttemptFlashInternal(deviceId, msf, progressUpdate);
            }
            finally
            {
                // Runs in finally so the fixed flash identifiers do not outlive the attempt, even
                // when it throws.
                TxIdOverride = RxIdOverride = null;
            }
        }

        /// <summary>
        /// Returns null on success, or a message naming the first check that failed; a firmware
        /// line that fails or that the device refuses throws.
        /// </summary>
        public string AttemptFlashInternal(uint? deviceId, MSF msf, Action<int, int> progressUpdate)
        {
            // Sends an empty frame on the highest 29-bit identifier, then pauses, before any
            // device-specific traffic.
            SendData(0x1FFFffff, new byte[0]);
            System.Threading.Thread.Sleep(500);

            if (deviceId.HasValue)
            {
                this.DeviceId = deviceId.Value;
                // DelayBoot goes out on the Tx_ID computed from the new DeviceId, so it has to be
                // sent before the overrides below are set. The two-second sleep then comes before
                // the info queries.
                SendCommand(MessageID.DelayBoot);
                System.Threading.Thread.Sleep(2000);
            }

            // From here on, every frame, including the info queries and the firmware lines, uses
            // these fixed identifiers until AttemptFlash clears them.
            this.TxIdOverride = 1281;
            this.RxIdOverride = 1153;

            DeviceInfo di;
            try
            {
                di = GetDeviceInfo();
                Console.WriteLine($"SN: {di.SerialNumber}\nHW: v{di.HwVersionMajor}.{di.HwVersionMinor}\nFW: v{di.FirmwareVersion}");
            }
            catch (TimeoutException)
            {
                // Only a timeout becomes a returned message; a ResponseException or parse error
                // from GetDeviceInfo propagates to the caller.
                return "Timed out.";
            }
            if (di.HwVersionMajor != msf.HwVersionMajor ||
                di.HwVersionMinor != msf.HwVersionMinor)
            {
                return "HW version doesn't match!";
            }

            // IDs are compared as decimal strings. An unset ProductID gives null, which matches
            // only a null package ID.
            if ((di.ProductID?.ToString()) != msf.Product.Id)
            {
                return "Product ID doesn't match!";
            }

            if ((di.VariantID?.ToString()) != msf.Variant.Id)
            {
                return "Variant ID doesn't match!";
            }

            UploadFirmware(msf, progressUpdate);
            return null;
        }

        public void Connect(BaudRate baudRate)
        {
            Connect(new CanInterfaceConfig { BaudRate = (int)baudRate });
        }

        /// <summary>
        /// Connects with CAN FD: the arbitration phase at baudRate, the data phase at
        /// dataBaudRate bits per second.
        /// </summary>
        public void ConnectFD(BaudRate baudRate, int dataBaudRate)
        {
            Connect(new CanFDInterfaceConfig { BaudRate = (int)baudRate, DataPhaseBaudRate = dataBaudRate });
        }

        private void Connect(InterfaceConfigBase configuration)
        {
            try
            {
                this.port.Configuration = configuration;
                this.port.Open();
                this.port.Connect();
            }
            finally
            {
                // Raised in finally so bindings re-read IsConnected even when Open or Connect
                // throws.
                InvokePropertyChanged(nameof(IsConnected));
            }
        }

        public void StartChannel(int id)
        {
            throw new NotSupportedException();
        }

        public void ReadStatus()
        {

        }

        public void Disconnect()
        {
            try
            {
                // Pending command timers are cleared first, and the channel is disconnected before
                // it is closed.
                ClearTimers();
                if (this.port.IsConnected)
                {
                    this.port?.Disconnect();
                }
                if (this.port.IsOpen)
                {
                    this.port?.Close();
                }
            }
            finally
            {
                InvokePropertyChanged(nameof(IsConnected));
            }
        }

        public void ReadHW()
        {
            this.SendCommand(MessageID.READ_HW_INFO);
        }

        public void ReadSN()
        {
            this.SendCommand(MessageID.READ_SN);
        }

        public void ReadSW()
        {
            this.SendCommand(MessageID.READ_SW_INFO);
        }

        public void SendCommand(MessageID mid, byte[] data)
        {
            List<byte> payload = new List<byte>(data);
            // The frame carries the message ID byte followed by the data, so ID m with data {1, 2}
            // is sent as {m, 1, 2}.
            payload.Insert(0, (byte)mid);

            CanFrame cf = new CanFrame((int)Tx_ID, payload.ToArray(), 0, 0);
            cf.IsExtended = IsIdExtended;

            // The timer is added before transmitting, so a reply that arrives at once can still
            // find and remove it in OnFrameReceived.
            AddTimer(mid);

            try
            {
                // Both a non-OK result and any exception are reported only through
                // TransmittingFailed; the caller sees no error.
                if (port.TransmitFrame(cf, silent: false) != InterfaceResult.OK)
                {
                    TransmittingFailed?.Invoke(this, EventArgs.Empty);
                }
            }
            catch
            {
                TransmittingFailed?.Invoke(this, EventArgs.Empty);
            }
        }

        public void SendData(int id, byte[] data)
        {
            CanFrame cf = new CanFrame(id, data, 0, 0);
            cf.IsExtended = IsIdExtended;

            // Unlike SendCommand, this starts no timer, and an exception from TransmitFrame
            // propagates to the caller.
            if (port.TransmitFrame(cf, silent: false) != InterfaceResult.OK)
            {
                TransmittingFailed?.Invoke(this, EventArgs.Empty);
            }
        }

        public override string ToString()
        {
            return PortName;
        }

        public void SendCommand(MessageID  id) => SendCommand(id, new byte[0]);

        public void TerminateListener()
        {
            this.port.TerminateListener(true);
        }

        public int Progress { get; set; }
        public int ProgressMax { get; set; }
        public bool Uploading { get; set; }

        /// <summary>
        /// Flashing sends the lines one at a time and waits for each reply; an error status stops
        /// it, and the error is shown and thrown. Whether it succeeds or fails, the port is
        /// disconnected at the end.
        /// </summary>
        public void UploadFirmware(MSF msf, Action<int, int> progressUpdate = null)
        {
            Uploading = true;
            try
            {
                inputBuffer = string.Empty;
                Progress = 0;
                ProgressMax = msf.HEX.Count;

                foreach (string line in msf.HEX)
                {
                    ResponseException.Check(SendStringFw(line));
                    Progress++;

                    if (progressUpdate != null)
                        progressUpdate(Progress, ProgressMax);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Unable to upload firmware. Pelase try again. Error message: " + ex.Message + "", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                throw;
            }
            finally
            {
                // After the upload, ProgressMax is left at int.MaxValue and Progress at 0,
                // whatever the outcome.
                ProgressMax = int.MaxValue;
                Progress = 0;

                Uploading = false;
                Disconnect();
                OnPropertyChanged("Connected");
            }
        }

        public DeviceInfo GetDeviceInfo()
        {
            DeviceInfo info = new DeviceInfo();

            inputBuffer = string.Empty;
            string response = SendString(Cmnds.Read.Configuration);
            // Each reply is shortened by four characters, the two-character status plus CR LF,
            // before it is parsed. For example, 000A0014OK followed by CR LF leaves 000A0014 for
            // SetConfiguration.
            info.SetConfiguration(response.Substring(0, response.Length - 4));
            ResponseException.Check(response);

            inputBuffer = string.Empty;
            response = SendString(Cmnds.Read.SerialNumber);
            info.SerialNumber = response.Substring(0, response.Length - 4);
            ResponseException.Check(response);

            inputBuffer = string.Empty;
            response = SendString(Cmnds.Read.Hardware);
            info.SetHwVersion(response.Substring(0, response.Length - 4));
            ResponseException.Check(response);

            inputBuffer = string.Empty;
            response = SendString(Cmnds.Read.FWversion);
            info.SetFirmwareVersion(response.Substring(0, response.Length - 4));
            ResponseException.Check(response);

            return info;
        }

        private string SendString(string data)
        {
            data = data + '\r';
            // Protiv "E4" greske: the device timed out between the frames of the line, which is
            // then sent again.
            string response;
            do
            {
                inputBuffer = string.Empty;
                foreach (byte[] frameData in BuildFramesData(data))
                {
                    CanFrame cf = new CanFrame((int)Tx_ID, frameData, 0, 0);
                    port.TransmitFrame(cf, true);
                }

                // Response throws TimeoutException if no line ending arrives, and that exception
                // leaves the retry loop.
                response = Response();
            }
            while (response.EndsWith("E4\r\n"));
            return response;
        }

        private string SendStringFw(string data)
        {
            data = data + '\r';

            // The buffer is cleared before the frames are sent, so a reply that comes at once is
            // kept.
            inputBuffer = string.Empty;
            foreach (byte[] frameData in BuildFramesData(data))
            {
                CanFrame cf = new CanFrame((int)Tx_ID, frameData, 0, 0);
                port.TransmitFrame(cf, true);
            }

            // Unlike SendString, an E4 reply is not retried here. It is returned, and the Check
            // call in UploadFirmware throws on it.
            return this.Response();
        }

        const int ResponseTimeoutMilliseconds = 10000;

        private string Response()
        {
            // A timer on another thread turns Enabled off after 10 seconds. Until then this loop
            // spins on the buffer without sleeping.
            Timer timer = new Timer(ResponseTimeoutMilliseconds);
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = true;

            while (timer.Enabled)
            {
                if (inputBuffer.Contains("\r\n"))
                {
                    // The whole buffer, including the CR LF, is returned, and the buffer is
                    // emptied for the next request.
                    string r = inputBuffer;
                    inputBuffer = string.Empty;
                    return r;
                }
            }
            throw new TimeoutException();
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ((Timer)sender).Enabled = false;
        }

        private List<byte[]> BuildFramesData(string data)
        {
            List<byte[]> framesData = new List<byte[]>();

            byte[] bytesText = Encoding.ASCII.GetBytes(data);

            // Splits the ASCII bytes into 8-byte frames plus a shorter last frame. 20 bytes give
            // frames of 8, 8 and 4; 16 bytes give two frames and no remainder; 8 bytes or fewer go
            // out as one frame.
            if (bytesText.Length > 8)
            {
                int fullFrames = bytesText.Length / 8;

                for (int i = 0; i < fullFrames; i++)
                {
                    byte[] frameData = new byte[8];
                    Array.Copy(bytesText, i * 8, frameData, 0, 8);
                    framesData.Add(frameData);
                }

                int remains = bytesText.Length - fullFrames * 8;
                if (remains > 0)
                {
                    byte[] frameData = new byte[remains];
                    Array.Copy(bytesText, fullFrames * 8, frameData, 0, remains);
                    framesData.Add(frameData);
                }

                return framesData;
            }
            return new List<byte[]>() { bytesText };
        }
    }
}
