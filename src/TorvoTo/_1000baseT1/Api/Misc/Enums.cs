using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace TorvoTo._1000baseT1.Api.Misc
{
    /// <summary>
    /// Rates of the virtual COM port in bits per second.
    /// </summary>
    public enum USBBaudRate
    {
        [Display(Name = "19200")]
        _19200 = 19200,
        [Display(Name = "57600")]
        _57600 = 57600,
        [Display(Name = "115200")]
        [DefaultValue(true)]
        _115200 = 115200,
        [Display(Name = "230400")]
        _230400 = 230400,
        [Display(Name = "460800")]
        _460800 = 460800,
        [Display(Name = "921600")]
        _921600 = 921600
    }

    /// <summary>
    /// Nominal (arbitration phase) CAN rates in bits per second.
    /// </summary>
    public enum CanArbitrationBaudRate
    {
        [Display(Name = "125 kbit/s")]
        _125K = 125_000,
        [Display(Name = "250 kbit/s")]
        _250K = 250_000,
        [Display(Name = "500 kbit/s")]
        [DefaultValue(true)]
        _500K = 500_000,
        [Display(Name = "1 Mbit/s")]
        _1M = 1_000_000
    }

    /// <summary>
    /// CAN FD data phase rates in bits per second.
    /// </summary>
    public enum CanDataBaudRate
    {
        [Display(Name = "1 Mbit/s")]
        _1M = 1_000_000,
        [Display(Name = "2 Mbit/s")]
        [DefaultValue(true)]
        _2M = 2_000_000,
        [Display(Name = "4 Mbit/s")]
        _4M = 4_000_000,
        [Display(Name = "5 Mbit/s")]
        _5M = 5_000_000,
        [Display(Name = "8 Mbit/s")]
        _8M = 8_000_000
    }

    /// <summary>
    /// Sample point in percent of the bit time.
    /// </summary>
    public enum SamplePoint : byte
    {
        [Display(Name = "70 %")]
        _70 = 70,
        [Display(Name = "75 %")]
        _75 = 75,
        [Display(Name = "80 %")]
        _80 = 80,
        [Display(Name = "85 %")]
        [DefaultValue(true)]
        _85 = 85,
        [Display(Name = "90 %")]
        _90 = 90
    }

    public enum CanChannelID : byte
    {
        CAN0 = 0
    }

    public enum CanProtocolType : byte
    {
        [Display(Name = "CAN 2.0")]
        CAN20 = 0,
        [Display(Name = "ISO CAN FD")]
        ISOCANFD = 1
    }

    public enum CANFrameIdType : byte
    {
        [Display(Name = "Standard (11 bit)")]
        StandardID = 0,
        [Display(Name = "Extended (29 bit)")]
        ExtendedID = 1
    }

    /// <summary>
    /// The error of a CAN error frame, as the controller's last error code.
    /// </summary>
    public enum CANErrorType : byte
    {
        StuffError = 1,
        FormError = 2,
        AckError = 3,
        Bit1Error = 4,
        Bit0Error = 5,
        CrcError = 6
    }

    /// <summary>
    /// An error that the device reports in a general error message.
    /// </summary>
    public enum GeneralErrorType : byte
    {
        UnknownRequest = 1,
        CANChannelAlreadyRunning = 2,
        CANChannelNotRunning = 3
    }

    /// <summary>
    /// In the configuration override: None leaves the device's own setting in force.
    /// </summary>
    public enum SpeedSelection : byte
    {
        [Display(Name = "None")]
        None = 0,
        [Display(Name = "100 Mb/s")]
        Speed100 = 1,
        [Display(Name = "1000 Mb/s")]
        Speed1000 = 2
    }

    public enum MasterSlaveSelection : byte
    {
        [Display(Name = "None")]
        None = 0,
        [Display(Name = "Master")]
        Master = 1,
        [Display(Name = "Slave")]
        Slave = 2
    }

    public enum DeviceConfigurationStatus : byte
    {
        [Display(Name = "None")]
        None = 0,
        [Display(Name = "Disabled")]
        Disabled = 1,
        [Display(Name = "Enabled")]
        Enabled = 2
    }

    public enum UserSwitch : byte
    {
        [Display(Name = "None")]
        None = 0,
        [Display(Name = "Off")]
        Off = 1,
        [Display(Name = "On")]
        On = 2
    }

    /// <summary>
    /// The 100BASE-T1 PHY test modes; Normal ends the test.
    /// </summary>
    public enum TestMode100 : byte
    {
        [Display(Name = "Normal operation")]
        Normal = 0,
        [Display(Name = "Test mode 1")]
        TestMode1 = 1,
        [Display(Name = "Test mode 2")]
        TestMode2 = 2,
        [Display(Name = "Test mode 4")]
        TestMode4 = 4,
        [Display(Name = "Test mode 5")]
        TestMode5 = 5
    }

    /// <summary>
    /// The 1000BASE-T1 PHY test modes; Normal ends the test.
    /// </summary>
    public enum TestMode1000 : byte
    {
        [Display(Name = "Normal operation")]
        Normal = 0,
        [Display(Name = "Test mode 1")]
        TestMode1 = 1,
        [Display(Name = "Test mode 2")]
        TestMode2 = 2,
        [Display(Name = "Test mode 4")]
        TestMode4 = 4,
        [Display(Name = "Test mode 5")]
        TestMode5 = 5,
        [Display(Name = "Test mode 6")]
        TestMode6 = 6,
        [Display(Name = "Test mode 7")]
        TestMode7 = 7
    }

    /// <summary>
    /// The result of a cable test on one pair.
    /// </summary>
    public enum CableTestResult : byte
    {
        Normal = 0,
        Open = 1,
        Short = 2,
        Failed = 3
    }
}
