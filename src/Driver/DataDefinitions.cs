using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;


namespace Driver
{
    #region Serial Enums and Helper Classes

    /// <summary>
    /// The Display names are the labels the UI shows for each mode.
    /// </summary>
    public enum ForwardEchoMode
    {
        [Display(Name = "Fast as possible / No echo")]
        NoEcho = 0,

        [Display(Name = "Fixed 100ms")]
        Fixed = 1,

        [Display(Name = "On change + 1s")]
        OnChange = 2
    }

    public enum SlowChannelMode
    {
        [Display(Name = "Fast Channel only")]
        FastOnly = 0,

        [Display(Name = "Short Serial")]
        ShortSerial = 1,

        [Display(Name = "Enhanced Serial")]
        EnhancedSerial = 2
    }

    public enum DisplayFormat
    {
        Dec = 0,
        Hex = 1
    }

    #endregion Serial Enums and Helper Classes

    /// <summary>
    /// Command strings for the serial device; each starts with a colon, then R for read or W for
    /// write, then a letter for the item.
    /// </summary>
    public static class Cmnds
    {
        public static class Read
        {
            public const string BootloaderVersion = ":RV";
            public const string SerialNumber = ":RS";
            public const string Configuration = ":RC";
            public const string Hardware = ":RH";
            public const string FWversion = ":RA";
        }

        public static class Write
        {
            public const string SerialNumber = ":WS";
            public const string Configuration = ":WC";
            public const string Hardware = ":WH";
        }
    }

    #region Message IDs

    /// <summary>
    /// List of message IDs
    /// </summary>
    public enum MessageID : byte
    {
        /// <summary>
        /// Boot Up message
        /// </summary>
        BOOT_UP = 0x01,
        /// <summary>
        /// Tells the device to wait in its bootloader before booting the firmware
        /// </summary>
        DelayBoot = 0x02,
        #region System informations
        /// <summary>
        /// Request SN
        /// </summary>
        READ_SN = 0x11,
        /// <summary>
        /// Request HW info
        /// </summary>
        READ_HW_INFO = 0x12,
        /// <summary>
        /// Request SW info
        /// </summary>
        READ_SW_INFO = 0x13,
        /// <summary>
        /// Request channel info
        /// </summary>
        READ_CHANNEL_INFO = 0x14,
        /// <summary>
        /// Request channel count
        /// </summary>
        READ_CHANNEL_COUNT = 0x15,
        #endregion System informations

        #region Configuration

        /// <summary>
        /// Enables writing of configuration
        /// </summary>
        WRITE_CONFIG_ENABLE = 0x20,
        /// <summary>
        /// Set up the gateway locally.
        /// This mode causes all stored mappings of its own direction to be lost
        /// </summary>
        WRITE_GATEWAY_MODE = 0x21,
        /// <summary>
        /// Request gateway configuration mode
        /// </summary>
        READ_GATEWAY_MODE = 0x22,

        /// <summary>
        /// Load the Flash configuration to RAM
        /// </summary>
        LOAD_CONFIGURATION = 0x30,
        /// <summary>
        /// Save the current RAM configuration to Flash
        /// </summary>
        SAVE_CONFIGURATION = 0x31,
        /// <summary>
        /// Load default configuration to RAM
        /// </summary>
        DEFAULT_CONFIGURATION = 0x32,
        /// <summary>
        /// Enable or disable channel
        /// </summary>
        WRITE_CHANNEL_CONFIG = 0x33,
        /// <summary>
        /// Request channel configuration
        /// </summary>
        READ_CHANNEL_CONFIG = 0x34,

        /// <summary>
        /// Delete all mapping information
        /// </summary>
        DELETE_MAPPING_INFO = 0x40,

        /// <summary>
        /// Request LIN scheduler count
        /// </summary>
        READ_LIN_SCHEDULER_COUNT = 0x50,
        /// <summary>
        /// Retrieve the scheduler information
        /// </summary>
        READ_LIN_SCHEDULER = 0x51,
        /// <summary>
        /// Write LIN schedule information
        /// </summary>
        WRITE_LIN_SCHEDULER = 0x52,
        /// <summary>
        /// Delete the entire LIN schedule information
        /// </summary>
        DELETE_LIN_SCHEDULER = 0x53,

        /// <summary>
        /// Write after activation
        /// </summary>
        WRITE_CANID_BASE_RX = 0x60,
        /// <summary>
        /// Write after activation
        /// </summary>
        WRITE_CANID_BASE_TX = 0x61,
        #endregion

        #region Gateway Configuration

        /// <summary>
        /// Used when reading mapping information
        /// </summary>
        READ_MAPPING_INFO = 0x70,

        /// <summary>
        /// Request frame identifier information
        /// </summary>
        READ_FRAME_IDENTIFIERS = 0x80,
        /// <summary>
        /// Add frame identifier information
        /// </summary>
        ADD_FRAME_IDENTIFIER = 0x81,

        /// <summary>
        /// Request routing information
        /// </summary>
        READ_FRAME_ROUTES = 0x90,
        /// <summary>
        /// Add routing information
        /// </summary>
        ADD_FRAME_ROUTE = 0x91,

        /// <summary>
        /// Requests IO multiplexing information
        /// </summary>
        READ_IO_MAPPINGS = 0x92,
        /// <summary>
        /// Writes input multiplexing information
        /// </summary>
        WRITE_IO_MAPPINGS = 0x93,
        /// <summary>
        /// Delete IO multiplexing information
        /// </summary>
        DELETE_IO_MAPPINGS = 0x94,
        #endregion

        /// <summary>
        /// Execute restart
        /// </summary>
        RESTART_BOOT = 0xFE,
        /// <summary>
        /// Error message
        /// </summary>
        ERROR_MESSAGE = 0xFF,

        /// <summary>
        /// These codes lie between 0x94 and 0xFE and must stay clear of the other codes in this
        /// byte enum.
        /// </summary>
        DIAG_MODE = 0xA0,
        DIAG_DATA_1 = 0xA1,
        DIAG_DATA_2 = 0xA2,
        DIAG_DATA_3 = 0xA3,
        DIAG_DATA_4 = 0xA4,
        DIAG_DATA_5 = 0xA5,
        DIAG_DATA_6 = 0xA6,
        CONTROL_BTT = 0xB0,
    }

    #endregion Message IDs

    #region Device IDs

    /// <summary>
    /// The Display names label Channel1 and Channel2 as SENT 1 and SENT 2.
    /// </summary>
    public enum BoundChannel
    {
        [Display(Name = "Disabled")]
        Disabled = 0x00,

        [Display(Name = "SENT 1")]
        Channel1 = 0x01,

        [Display(Name = "SENT 2")]
        Channel2 = 0x02,
    }

    #endregion Device IDs

    #region Flags

    /// <summary>
    /// Tx is zero, so HasFlag(Tx) is always true; test for Rx instead. Rx is bit 2 (0x04).
    /// </summary>
    [Flags]
    public enum Direction : byte
    {
        Tx = 0x00,
        Rx = (0x01 << 2),
    }

    #endregion Flags

    /// <summary>
    /// The names do not follow the values: E7 has value 5.
    /// </summary>
    public enum StatusCode
    {
        OK = 0,
        E1 = 1,
        E2 = 2,
        E3 = 3,
        E4 = 4,
        E7 = 5,
        Unknown = 6
    }



    /// <summary>
    /// RS232 entries are small indexes (19200 is 0, 115200 is 1), while CAN entries hold the bit
    /// rate itself, e.g. CAN_500K is 500000. The two groups do not share any value.
    /// </summary>
    public enum BaudRate
    {
        [Display(Name = "115200", ResourceType = typeof(RS232))]
        [System.ComponentModel.DefaultValue(true)]
        RS232_115200 = 1,
        [Display(Name = "19200", ResourceType = typeof(RS232))]
        RS232_19200 = 0,
        [Display(Name = "230400", ResourceType = typeof(RS232))]
        RS232_230400 = 2,
        [Display(Name = "460800", ResourceType = typeof(RS232))]
        RS232_460800 = 3,
        [Display(Name = "921600", ResourceType = typeof(RS232))]
        RS232_921600 = 4,
        [Display(Name = "57600", ResourceType = typeof(RS232))]
        RS232_57600 = 5,

        [Display(Name = "500K", ResourceType = typeof(CAN))]
        CAN_500K = 500000,
        [Display(Name = "10K", ResourceType = typeof(CAN))]
        CAN_10K = 10000,
        [Display(Name = "50K", ResourceType = typeof(CAN))]
        CAN_50K = 50000,
        [Display(Name = "100K", ResourceType = typeof(CAN))]
        CAN_100K = 100000,
        [Display(Name = "125K", ResourceType = typeof(CAN))]
        CAN_125K = 125000,
        [Display(Name = "250K", ResourceType = typeof(CAN))]
        CAN_250K = 250000,
        [Display(Name = "1M", ResourceType = typeof(CAN))]
        CAN_1M = 1000000,
    };

    public enum InterfaceType
    {
        RS232 = 0,
        CAN = 1
    }

    public interface IPort
    {
        event EventHandler TransmittingFailed;
        event EventHandler<DataEventArgs> ResponseReceived;
        bool IsConnected { get; }
        string PortName { get; }
        void Connect(BaudRate baudRate);
        void Disconnect();
        void StartChannel(int id);
        void SendCommand(MessageID id, byte[] data);
        void SendCommand(MessageID id);
        void SendData(int id, byte[] data);
        void ReadSN();
        void ReadHW();
        void ReadSW();
        void ReadStatus();
    }
}
