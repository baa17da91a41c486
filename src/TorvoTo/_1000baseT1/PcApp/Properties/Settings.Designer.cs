namespace TorvoTo._1000baseT1.PcApp.Properties {
    /// <summary>
    /// The user's settings (Settings.settings), kept between runs.
    /// </summary>
    internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue("0")]
        public int SelectedInterface { get => (int)this["SelectedInterface"]; set => this["SelectedInterface"] = value; }

        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue("0")]
        public int SelectedConnection { get => (int)this["SelectedConnection"]; set => this["SelectedConnection"] = value; }

        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue("0")]
        public int SelectedBaudrate { get => (int)this["SelectedBaudrate"]; set => this["SelectedBaudrate"] = value; }

        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue("True")]
        public bool UpdateDeviceStatus { get => (bool)this["UpdateDeviceStatus"]; set => this["UpdateDeviceStatus"] = value; }

        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue("0")]
        public byte T1RegisterDevice { get => (byte)this["T1RegisterDevice"]; set => this["T1RegisterDevice"] = value; }

        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue("0")]
        public ushort T1RegisterIndex { get => (ushort)this["T1RegisterIndex"]; set => this["T1RegisterIndex"] = value; }

        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue("0")]
        public byte TRegisterIndex { get => (byte)this["TRegisterIndex"]; set => this["TRegisterIndex"] = value; }
    }
}
