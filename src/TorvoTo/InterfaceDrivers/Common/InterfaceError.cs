namespace TorvoTo.InterfaceDrivers.Common
{
    /// <summary>
    /// Codes reported by adapter drivers: zero means success and every failure is negative.
    /// </summary>
    public enum InterfaceError
    {
        /// <summary>
        /// Nominal.
        /// </summary>
        OK = 0,
        /// <summary>
        /// An input parameter to a module or function is invalid.
        /// </summary>
        PARAM = -1,
        /// <summary>
        /// Queue is empty.
        /// </summary>
        NOMSG = -2,
        /// <summary>
        /// Given device not in the system.
        /// </summary>
        NOTFOUND = -3,
        /// <summary>
        /// Out of memory.
        /// </summary>
        NOMEM = -4,
        /// <summary>
        /// Channel not found.
        /// </summary>
        NOCHANNELS = -5,
        /// <summary>
        /// Execution was interrupted by the user.
        /// </summary>
        INTERRUPTED = -6,
        /// <summary>
        /// Function is timed out.
        /// </summary>
        TIMEOUT = -7,
        /// <summary>
        /// Library not initialized.
        /// </summary>
        NOTINITIALIZED = -8,
        /// <summary>
        /// Indicates that the limit of open handles has been reached.
        /// </summary>
        NOHANDLES = -9,
        /// <summary>
        /// An invalid handle has been detected.
        /// </summary>
        INVHANDLE = -10,
        /// <summary>
        /// Cannot find the specified CAN initialization file.
        /// </summary>
        INIFILE = -11,
        /// <summary>
        /// A general driver failure that the other codes do not cover.
        /// </summary>
        DRIVER = -12,
        /// <summary>
        /// A transmit buffer overflow has occurred within the driver.
        /// </summary>
        TXBUFOFL = -13,
        /// <summary>
        /// Reserved slots keep the numbering continuous; removing them would shift no values, but
        /// reusing their numbers would clash with driver codes.
        /// </summary>
        RESERVED_1 = -14,
        /// <summary>
        /// A hardware error has occurred.
        /// </summary>
        HARDWARE = -15,
        /// <summary>
        /// Indicates the inability to dynamically load the driver.
        /// </summary>
        DYNALOAD = -16,
        /// <summary>
        /// Cannot find shared library (.SO file) or DLL or one of its exports.
        /// </summary>
        DYNALIB = -17,
        /// <summary>
        /// Cannot initialize interface.
        /// </summary>
        DYNAINIT = -18,
        /// <summary>
        /// Functionality not supported.
        /// </summary>
        NOT_SUPPORTED = -19,
        /// <summary>
        /// The reserved names are out of numeric order, so go by the value and not by the suffix.
        /// </summary>
        RESERVED_5 = -20,
        RESERVED_6 = -21,
        RESERVED_2 = -22,
        /// <summary>
        /// Codes from here on have no description here; their meaning follows the driver that
        /// reports them.
        /// </summary>
        DRIVERLOAD = -23,
        DRIVERFAILED = -24,
        /// <summary>
        /// Configuration manager operation error.
        /// </summary>
        NOCONFIGMGR = -25,
        /// <summary>
        /// Card with a given name could not be found in XML configuration file
        /// </summary>
        NOCARD = -26,
        RESERVED_7 = -27,
        /// <summary>
        /// Keep every value exactly as listed, because drivers report these numbers and they are
        /// matched by value.
        /// </summary>
        REGISTRY = -28,
        LICENSE = -29,
        INTERNAL = -30,
        NO_ACCESS = -31,
        NOT_IMPLEMENTED = -32,
        DEVICE_FILE = -33,
        HOST_FILE = -34,
        DISK = -35,
        CRC = -36,
        CONFIG = -37,
        MEMO_FAIL = -38,
        SCRIPT_FAIL = -39,
        SCRIPT_WRONG_VERSION = -40,
        /// <summary>
        /// RESERVED marks the current end of the range; any new code must use a value that is not
        /// already taken.
        /// </summary>
        RESERVED = -41
    }
}
