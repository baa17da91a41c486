namespace TorvoTo._1000baseT1.PcApp.Misc {
    /// <summary>
    /// One editable byte of the CAN frame to transmit.
    /// </summary>
    public class ByteWrapper : ModelBase {
        private byte _byte;
        public byte Byte { get => _byte; set => OnPropertyChanged(ref _byte, value); }
    }
}
