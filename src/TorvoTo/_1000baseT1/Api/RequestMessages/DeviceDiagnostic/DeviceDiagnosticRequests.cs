using TorvoTo._1000baseT1.Api.Misc;

namespace TorvoTo._1000baseT1.Api.RequestMessages.DeviceDiagnostic
{
    /// <summary>
    /// Puts the T1 PHY into a 100BASE-T1 test mode. Payload: byte 0 the test mode.
    /// </summary>
    public class T1_100TestModeRequestMessage() : RequestMessage(MessageID.T1_100TestMode)
    {
        public TestMode100 TestMode { get; set; }

        protected override byte[] GetPayload() => new[] { (byte)TestMode };
    }

    /// <summary>
    /// Puts the T1 PHY into a 1000BASE-T1 test mode. Payload: byte 0 the test mode.
    /// </summary>
    public class T1_1000TestModeRequestMessage() : RequestMessage(MessageID.T1_1000TestMode)
    {
        public TestMode1000 TestMode { get; set; }

        protected override byte[] GetPayload() => new[] { (byte)TestMode };
    }

    /// <summary>
    /// Reads a register of the T1 PHY. Payload: byte 0 the device (MMD), bytes 1-2 the register
    /// address.
    /// </summary>
    public class ReadT1RegisterRequestMessage() : RequestMessage(MessageID.ReadT1Register)
    {
        public byte Device { get; set; }
        public ushort RegisterAddress { get; set; }

        protected override byte[] GetPayload() => new[] { Device }.Concat(BitConverter.GetBytes(RegisterAddress)).ToArray();
    }

    /// <summary>
    /// Reads a register of the T1000 PHY. Payload: byte 0 the register number.
    /// </summary>
    public class ReadT1000RegisterRequestMessage() : RequestMessage(MessageID.ReadT1000Register)
    {
        public byte Register { get; set; }

        protected override byte[] GetPayload() => new[] { Register };
    }
}
