/*
 * Enumerates the driver interfaces available as IInterface instances.
 */
using System.Collections.Generic;

namespace TorvoTo.InterfaceDrivers.Common
{
    public interface IInterfaceFactory
    {
        IEnumerable<IInterface> GetInterfaces();
    }
}
