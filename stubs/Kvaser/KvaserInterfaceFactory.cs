// Stand-in for the Kvaser CAN adapter driver: it offers only virtual channels on one in-process
// bus (see KvaserCanInterface), with the members that Driver calls.
using System.Collections.Generic;
using TorvoTo.InterfaceDrivers.Common;

namespace TorvoTo.InterfaceDrivers.Kvaser
{
    /// <summary>
    /// Lists the channels of the virtual adapter; each call hands out new channel handles.
    /// </summary>
    public class KvaserInterfaceFactory : IInterfaceFactory
    {
        public const int VirtualChannelCount = 2;

        private readonly List<KvaserCanInterface> handedOut = new List<KvaserCanInterface>();

        public IEnumerable<IInterface> GetInterfaces()
        {
            var interfaces = new List<IInterface>();
            for (int channel = 0; channel < VirtualChannelCount; channel++)
            {
                var canInterface = new KvaserCanInterface(channel);
                handedOut.Add(canInterface);
                interfaces.Add(canInterface);
            }
            return interfaces;
        }

        /// <summary>
        /// Takes every channel that this factory handed out off the bus and closes it.
        /// </summary>
        public void Deinitialize()
        {
            foreach (var canInterface in handedOut)
            {
                canInterface.Disconnect();
                canInterface.Close();
            }
            handedOut.Clear();
        }
    }
}
