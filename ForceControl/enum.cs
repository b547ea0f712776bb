/*
 * Declares the enumerations of a motion-control application: the hot-key actions with their
 * display names, categories, action keys and default key combinations, the saved settings with
 * their default values, and the kinds of page window. The metadata sits in attributes on each
 * member, so names and defaults travel with the enum values rather than in separate tables.
 * Hot-key and settings members carry explicit numbers, which keeps their values fixed even if
 * members are reordered.
 */
using System.Windows.Forms;
using PlatformCommon;

namespace ForceControl
{
    /// <summary>
    /// Each action is numbered 0 to 14 with no gaps. Default combinations are built from Keys,
    /// whose modifier flags combine with bitwise OR, as in Keys.Control | Keys.Shift.
    /// </summary>
    public enum ForceControlHotKey
    {
        /// <summary>
        /// F5 is shared by five actions that differ only by modifier. Ctrl toggles motion,
        /// Ctrl+Shift turns it on, Alt selects attract, Ctrl+Alt turns it off and Shift toggles
        /// free rotate. Changing one of these default modifiers can make two actions collide.
        /// </summary>
        [HotKeyAttribute(Name = "Toggle Motion", Category = "Control", ActionKey = "motiontoggle", DefaultHotKey = Keys.F5, DefaultModifierKey = Keys.Control)]
        GROUPMOTIONTOGGLE = 0,
        [HotKeyAttribute(Name = "Motion On", Category = "Control", ActionKey = "motionon", DefaultHotKey = Keys.F5, DefaultModifierKey = Keys.Control | Keys.Shift)]
        GROUPMOTIONON = 1,
        [HotKeyAttribute(Name = "Motion On (Attract)", Category = "Control", ActionKey = "motionattract", DefaultHotKey = Keys.F5, DefaultModifierKey = Keys.Alt)]
        GROUPMOTIONATTRACT = 2,
        [HotKeyAttribute(Name = "Motion Off", Category = "Control", ActionKey = "motionoff", DefaultHotKey = Keys.F5, DefaultModifierKey = Keys.Control | Keys.Alt)]
        GROUPMOTIONOFF = 3,
        [HotKeyAttribute(Name = "Disable", Category = "Control", ActionKey = "disable", DefaultHotKey = Keys.F2, DefaultModifierKey = Keys.Control | Keys.Shift)]
        GROUPDISABLE = 4,
        [HotKeyAttribute(Name = "Park", Category = "Control", ActionKey = "park", DefaultHotKey = Keys.F3, DefaultModifierKey = Keys.Control)]
        GROUPPARK = 5,
        [HotKeyAttribute(Name = "Center", Category = "Control", ActionKey = "center", DefaultHotKey = Keys.F4, DefaultModifierKey = Keys.Control)]
        GROUPCENTER = 6,
        [HotKeyAttribute(Name = "Toggle Free Rotate", Category = "Control", ActionKey = "freerotate", DefaultHotKey = Keys.F5, DefaultModifierKey = Keys.Shift)]
        GROUPFREEROTATE = 7,
        [HotKeyAttribute(Name = "Software E-Stop", Category = "Control", ActionKey = "estop", DefaultHotKey = Keys.F12, DefaultModifierKey = Keys.Control)]
        GROUPSOFTESTOP = 8,
        [HotKeyAttribute(Name = "Clear Faults", Category = "Control", ActionKey = "clearfault", DefaultHotKey = Keys.F11, DefaultModifierKey = Keys.Control)]
        GROUPCLEARFAULT = 9,
        /// <summary>
        /// Volume up, volume down and mute default to Ctrl+F8, Ctrl+F7 and Ctrl+F9. The two Oculus
        /// entries below reuse F8 and F9 with no modifier given, so the modifier is what keeps them
        /// apart.
        /// </summary>
        [HotKeyAttribute(Name = "Volume Up", Category = "System", ActionKey = "volumeup", DefaultHotKey = Keys.F8, DefaultModifierKey = Keys.Control)]
        SYSTEMVOLUMEUP = 10,
        [HotKeyAttribute(Name = "Volume Down", Category = "System", ActionKey = "volumedown", DefaultHotKey = Keys.F7, DefaultModifierKey = Keys.Control)]
        SYSTEMVOLUMEDOWN = 11,
        [HotKeyAttribute(Name = "Toggle Mute", Category = "System", ActionKey = "volumemute", DefaultHotKey = Keys.F9, DefaultModifierKey = Keys.Control)]
        SYSTEMVOLUMEMUTE = 12,
        [HotKeyAttribute(Name = "Toggle Oculus Compensation", Category = "System", ActionKey = "oculustoggle", DefaultHotKey = Keys.F8)]
        OCULUSTOGGLE = 13,
        [HotKeyAttribute(Name = "Calibrate Oculus Compensation", Category = "System", ActionKey = "oculuscalibrate", DefaultHotKey = Keys.F9)]
        OCULUSCALIBRATE = 14,
    }

    /// <summary>
    /// Settings are numbered 0 to 35 with no gaps. The DefaultValue type differs by member (bool,
    /// double, int, string or null), so code reading a default must handle the type that member
    /// declares.
    /// </summary>
    public enum ForceControlSettings
    {
        [SettingsAttributes(DefaultValue = true)] WindowToolbarVisible = 0,
        [SettingsAttributes(DefaultValue = null)] WindowPosition = 1,
        [SettingsAttributes(DefaultValue = null)] WindowState = 2,
        [SettingsAttributes(DefaultValue = null)] WindowSplitter1 = 3,
        [SettingsAttributes(DefaultValue = null)] WindowSplitter2 = 4,
        [SettingsAttributes(DefaultValue = null)] TelemetryWindowState = 5,
        [SettingsAttributes(DefaultValue = null)] TelemetryWindowPosition = 6,
        [SettingsAttributes(DefaultValue = null)] InputManagerWindowState = 7,
        [SettingsAttributes(DefaultValue = null)] InputManagerWindowPosition = 8,
        [SettingsAttributes(DefaultValue = false)] HookOculus = 9,
        [SettingsAttributes(DefaultValue = false)] BlockOculus = 10,
        [SettingsAttributes(DefaultValue = 3.5)] OculusPositionFilter = 11,
        [SettingsAttributes(DefaultValue = 40.0)] OculusRotationFilter = 12,
        [SettingsAttributes(DefaultValue = 1.0)] OculusPitchCorrection = 13,
        [SettingsAttributes(DefaultValue = 1.0)] OculusRollCorrection = 14,
        [SettingsAttributes(DefaultValue = 0.25)] OculusGyroScale = 15,
        [SettingsAttributes(DefaultValue = true)] OculusEnabledS = 16,
        [SettingsAttributes(DefaultValue = true)] OculusBypassGuardianS = 17,
        [SettingsAttributes(DefaultValue = 0.25)] OculusPoseFilterS = 18,
        /// <summary>
        /// The Oculus filter, correction and scale defaults above are double literals (3.5, 40.0,
        /// 1.0, 0.25). This member's default of 0 is an integer literal, so its boxed default is an
        /// int rather than a double.
        /// </summary>
        [SettingsAttributes(DefaultValue = 0)] OculusTouchModeS = 19,
        [SettingsAttributes(DefaultValue = null)] LastPlatformType = 20,
        [SettingsAttributes(DefaultValue = null)] LastPlatformBase = 21,
        [SettingsAttributes(DefaultValue = null)] LastPlatformVariant = 22,
        [SettingsAttributes(DefaultValue = null)] LastPlatform = 23,
        [SettingsAttributes(DefaultValue = false)] SendReport = 24,
        [SettingsAttributes(DefaultValue = true)] RemoteEnabled = 25,
        [SettingsAttributes(DefaultValue = "Default Host")] RemoteName = 26,
        /// <summary>
        /// The remote and broadcast ports default to 3000 and 3001, and RequestPort, declared
        /// further down, to 3002, giving three consecutive numbers.
        /// </summary>
        [SettingsAttributes(DefaultValue = 3000)] RemotePort = 27,
        [SettingsAttributes(DefaultValue = 3001)] BroadcastPort = 28,
        [SettingsAttributes(DefaultValue = true)] BluetoothEnabled = 29,
        [SettingsAttributes(DefaultValue = true)] rFactorRelayEnabled = 30,
        [SettingsAttributes(DefaultValue = true)] AssettoCorsaRelayEnabled = 31,
        [SettingsAttributes(DefaultValue = 3002)] RequestPort = 32,
        [SettingsAttributes(DefaultValue = false)] HotKeysEnabled = 33,
        [SettingsAttributes(DefaultValue = true)] AutoUpdatesEnabled = 34,
        [SettingsAttributes(DefaultValue = "")] DeveloperKey = 35
    }

    /// <summary>
    /// Telemetry and Input take the implicit values 0 and 1.
    /// </summary>
    public enum PageWindowType { Telemetry, Input };
}
