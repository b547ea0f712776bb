/*
 * Declares numbered setting keys, each carrying a default value through SettingsAttributes, and a
 * separate list of state names.
 */
using PlatformCommon;


namespace Platforms.Base.TurnBox
{
        #region ENUMS

    public enum SettingsTurnBox
    {
        /// <summary>
        /// Every key has an explicit number, so reordering members keeps the values stable;
        /// defaults mix booleans, integers and a string, so readers must expect a different type
        /// per key.
        /// </summary>
        [SettingsAttributes(DefaultValue = false)]
        Virtual = 0,
        [SettingsAttributes(DefaultValue = 2)]
        FrequencyResponse = 1,
        [SettingsAttributes(DefaultValue = false)]
        TorqueLimiter = 2,
        [SettingsAttributes(DefaultValue = 330)]
        TorqueBias = 3,
        [SettingsAttributes(DefaultValue = 0)]
        TorqueSmooth = 4,
        [SettingsAttributes(DefaultValue = 50)]
        TorqueRipple = 5,
        [SettingsAttributes(DefaultValue = true)]
        TorqueRippleAutoCalibrate = 6,
        [SettingsAttributes(DefaultValue = false)]
        DisablePedals = 7,
        /// <summary>
        /// The only key here whose default is text rather than a boolean or number.
        /// </summary>
        [SettingsAttributes(DefaultValue = "")]
        LastPreset = 8,
        [SettingsAttributes(DefaultValue = 1000)]
        SampleMonitor = 9,
        [SettingsAttributes(DefaultValue = false)]
        TorqueTelemetry = 10,
        [SettingsAttributes(DefaultValue = 50)]
        TorqueTelemetryScale = 11,
        [SettingsAttributes(DefaultValue = false)]
        TorqueBuzz = 12
    }
    #endregion

    /// <summary>
    /// No explicit values, so Disconnect is 0 and the default, and the rest count up in order.
    /// </summary>
    public enum StateType { Disconnect, FW_Begin_Success, FW_Begin_Fail, FW_End_Succeed, FW_End_Fail,
        Init_Fail, Init_Succeed, Zero, Zero_Bad, Amp_Fault, Active };
}
