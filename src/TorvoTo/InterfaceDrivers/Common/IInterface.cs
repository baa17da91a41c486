/*
 * Defines the contract a CAN driver implements. It covers open, close, connect and disconnect,
 * frame transmission and write sync, all reporting InterfaceResult codes. Received frames reach
 * subscribers through FrameReceived.
 */
using System.ComponentModel.DataAnnotations;

namespace TorvoTo.InterfaceDrivers.Common
{
    public delegate void FrameReceivedDelegate(FrameBase frame);
    public interface IInterface
    {
        event FrameReceivedDelegate FrameReceived;

        bool IsConnected { get; }

        bool IsOpen { get; }
        
        string Name {get;}

        int ChannelID { get; }

        long SerialNumber { get; }

        InterfaceConfigBase Configuration { get; set; }

        InterfaceResult Open();

        InterfaceResult Close();

        InterfaceResult Connect();

        InterfaceResult Disconnect();

        InterfaceResult TransmitFrame(FrameBase frame,bool ignoreWriteSync = false);

        InterfaceResult TransmitWriteSync();
    }
}
