/*
 * Lists the K01 platform settings as an enum. Each member carries a SettingsAttributes default
 * whose literal or cast decides the stored type: bool, string, int, float, ushort, short, char or
 * ICSC.SampleDataRate. The System import is there for the Int16 casts further down.
 */
using System;

using PlatformCommon;

namespace Platforms.Base.K01
{
    /// <summary>
    /// Members are numbered by declaration order. A cast on a DefaultValue fixes the boxed
    /// type of the default, so (Int16)1200 boxes a short, not an int.
    /// </summary>
    public enum SettingsK01
    {
        [SettingsAttributes(DefaultValue = false)]
        Virtual,

        [SettingsAttributes(DefaultValue = "6ms")]
        NetworkRateKey,

        /// <summary>
        /// The cast stores a value of the ICSC.SampleDataRate enum type. C# allows it whether or
        /// not 1000 matches a declared member.
        /// </summary>
        [SettingsAttributes(DefaultValue = (ICSC.SampleDataRate)1000)]
        SampleMonitor,

        [SettingsAttributes(DefaultValue = true)]
        AutoConnect,

        [SettingsAttributes(DefaultValue = true)]
        AutoReconnect,
        [SettingsAttributes(DefaultValue = true)]
        AutoRotationCalibration,
        [SettingsAttributes(DefaultValue = true)]
        AutoResync,

        /// <summary>
        /// Code that reads this default must unbox it as ushort, because unboxing a boxed ushort as
        /// int throws InvalidCastException.
        /// </summary>
        [SettingsAttributes(DefaultValue = (ushort)50)]
        AutoResyncDelay,

        [SettingsAttributes(DefaultValue = false)]
        ForceTorqueCalibration,

        [SettingsAttributes(DefaultValue = false)]
        ForceCalibration,

        /// <summary>
        /// A bare 15 boxes an int, unlike the float timeouts that follow it.
        /// </summary>
        [SettingsAttributes(DefaultValue = 15)]
        ForceCalibrationInches,

        /// <summary>
        /// (float)0 and 1f both box a float, while a plain 0 here would box an int.
        /// </summary>
        [SettingsAttributes(DefaultValue = (float)0)]
        TimeoutParkMotion,

        [SettingsAttributes(DefaultValue = (float)0)]
        TimeoutMotionOffTrack,

        [SettingsAttributes(DefaultValue = 1f)]
        TimeoutPark,

        [SettingsAttributes(DefaultValue = 2.5f)]
        TimeoutDisable,

        [SettingsAttributes(DefaultValue = true)]
        AutoFan,

        [SettingsAttributes(DefaultValue = (Int16)1200)]
        DriverIItThreshold,

        [SettingsAttributes(DefaultValue = (Int16)44)]
        DriverTempThreshold,

        [SettingsAttributes(DefaultValue = (float)5)]
        TimeoutDoorAjar,

        [SettingsAttributes(DefaultValue = (float)5)]
        TimeoutAccelRamp,

        [SettingsAttributes(DefaultValue = false)]
        PlayDoorAjar,

        [SettingsAttributes(DefaultValue = true)]
        PlayNotifications,
        [SettingsAttributes(DefaultValue = true)]
        PlayEndSessionNotification,
        [SettingsAttributes(DefaultValue = "Session Ended. Deactivating.")]
        NotificationEndSessionText,
        [SettingsAttributes(DefaultValue = "Default")]
        NotificationVoice,

        /// <summary>
        /// An int, with no cast.
        /// </summary>
        [SettingsAttributes(DefaultValue = 100)]
        ParkCenterSpeed,

        [SettingsAttributes(DefaultValue = true)]
        ThermalProtection,

        [SettingsAttributes(DefaultValue = true)]
        AutoClearLatch,

        [SettingsAttributes(DefaultValue = false)]
        RotateToStart,

        [SettingsAttributes(DefaultValue = true)]
        GeometryOutputEnabled,

        /// <summary>
        /// Mode and type are plain ints (1 and 0) rather than enum values, so what each number
        /// means depends on the code that reads them.
        /// </summary>
        [SettingsAttributes(DefaultValue = 1)]
        GeometryOutputMode,
        [SettingsAttributes(DefaultValue = 0)]
        GeometryOutputType,
        /// <summary>
        /// The default points at the local machine's loopback address, and the port below is stored
        /// as an int.
        /// </summary>
        [SettingsAttributes(DefaultValue = "127.0.0.1")]
        GeometryOutputAddress,
        [SettingsAttributes(DefaultValue = 30000)]
        GeometryOutputPort,

        /// <summary>
        /// The tuning keys are strings that hold digits, so "10" and "9" compare as text and not as
        /// numbers.
        /// </summary>
        [SettingsAttributes(DefaultValue = "10")]
        LinearServoTuningKey,
        [SettingsAttributes(DefaultValue = "9")]
        RotationServoTuningKey,

        [SettingsAttributes(DefaultValue = false)]
        WaveServerEnabled,
        /// <summary>
        /// An int 0, not a float, even though it is named as a rate.
        /// </summary>
        [SettingsAttributes(DefaultValue = 0)]
        YawRateConstant,

        [SettingsAttributes(DefaultValue = "")]
        CustomImage,

        [SettingsAttributes(DefaultValue = false)]
        BypassDoorSwitch,

        /// <summary>
        /// Shares the boxed float type of the other timeouts.
        /// </summary>
        [SettingsAttributes(DefaultValue = (float)5)]
        TimeoutRampMode,

        [SettingsAttributes(DefaultValue = true)]
        RampPitch,
        [SettingsAttributes(DefaultValue = true)]
        RampRoll,
        [SettingsAttributes(DefaultValue = true)]
        RampHeave,
        [SettingsAttributes(DefaultValue = true)]
        RampYaw,
        [SettingsAttributes(DefaultValue = true)]
        RampGForce,
        [SettingsAttributes(DefaultValue = true)]
        RampAltitude,
        [SettingsAttributes(DefaultValue = true)]
        RampAngle,
        [SettingsAttributes(DefaultValue = true)]
        RampSuspension,
        /// <summary>
        /// An int percentage. It is not a float fraction like 0.1.
        /// </summary>
        [SettingsAttributes(DefaultValue = 10)]
        RampStartPercent,
        /// <summary>
        /// Boxes a char with code 0, so it is neither an int nor a string.
        /// </summary>
        [SettingsAttributes(DefaultValue = (char)0)]
        CompassPort,
    }
}
