using System;

using PlatformCommon;

namespace Platforms.Base.K01
{
    /// <summary>
    /// Members are numbered by declaration order. The cast on each DefaultValue fixes the boxed
    /// type of the default, so (Int16)1200 boxes a short, not an int.
    /// </summary>
    public enum SettingsK01
    {
        [SettingsAttributes(DefaultValue = (Boolean)false)]
        Virtual,

        [SettingsAttributes(DefaultValue = (string)"6ms")]
        NetworkRateKey,

        /// <summary>
        /// The default is the integer 1000 cast to the enum type; the cast compiles whether or not
        /// a member has that value.
        /// </summary>
        [SettingsAttributes(DefaultValue = (ICSC.SampleDataRate)1000)]
        SampleMonitor,

        [SettingsAttributes(DefaultValue = (Boolean)true)]
        AutoConnect,

        [SettingsAttributes(DefaultValue = (Boolean)true)]
        AutoReconnect,
        [SettingsAttributes(DefaultValue = (Boolean)true)]
        AutoRotationCalibration,
        [SettingsAttributes(DefaultValue = (Boolean)true)]
        AutoResync,

        [SettingsAttributes(DefaultValue = (ushort)50)]
        AutoResyncDelay,

        [SettingsAttributes(DefaultValue = (Boolean)false)]
        ForceTorqueCalibration,

        [SettingsAttributes(DefaultValue = (Boolean)false)]
        ForceCalibration,

        [SettingsAttributes(DefaultValue = (Int32)15)]
        ForceCalibrationInches,

        /// <summary>
        /// (float)0 boxes a float rather than an int. Unboxing a boxed int as float throws
        /// InvalidCastException, so the cast must stay.
        /// </summary>
        [SettingsAttributes(DefaultValue = (float)0)]
        TimeoutParkMotion,

        [SettingsAttributes(DefaultValue = (float)0)]
        TimeoutMotionOffTrack,

        [SettingsAttributes(DefaultValue = (float)1f)]
        TimeoutPark,

        [SettingsAttributes(DefaultValue = (float)2.5f)]
        TimeoutDisable,

        [SettingsAttributes(DefaultValue = (Boolean)true)]
        AutoFan,

        [SettingsAttributes(DefaultValue = (Int16)1200)]
        DriverIItThreshold,

        [SettingsAttributes(DefaultValue = (Int16)44)]
        DriverTempThreshold,

        [SettingsAttributes(DefaultValue = (float)5)]
        TimeoutDoorAjar,

        [SettingsAttributes(DefaultValue = (float)5)]
        TimeoutAccelRamp,

        [SettingsAttributes(DefaultValue = (Boolean)false )]
        PlayDoorAjar,

        [SettingsAttributes(DefaultValue = (Boolean)true)]
        PlayNotifications,
        [SettingsAttributes(DefaultValue = (Boolean)true)]
        PlayEndSessionNotification,
        [SettingsAttributes(DefaultValue = (string)"Session Ended. Deactivating.")]
        NotificationEndSessionText,
        [SettingsAttributes(DefaultValue = (string)"Default")]
        NotificationVoice,

        [SettingsAttributes(DefaultValue =(int)100)]
        ParkCenterSpeed,

        [SettingsAttributes(DefaultValue = (Boolean)true)]
        ThermalProtection,

        [SettingsAttributes(DefaultValue = (Boolean)true)]
        AutoClearLatch,

        [SettingsAttributes(DefaultValue = (Boolean)false)]
        RotateToStart,

        [SettingsAttributes(DefaultValue = (bool)true)]
        GeometryOutputEnabled,

        [SettingsAttributes(DefaultValue = (int)1)]
        GeometryOutputMode,
        [SettingsAttributes(DefaultValue = (int)0)]
        GeometryOutputType,
        /// <summary>
        /// The default is the IPv4 loopback address, which points at the local machine.
        /// </summary>
        [SettingsAttributes(DefaultValue = (string)"127.0.0.1")]
        GeometryOutputAddress,
        [SettingsAttributes(DefaultValue = (int)30000)]
        GeometryOutputPort,

        /// <summary>
        /// Tuning keys are stored as strings, so "10" and "9" compare as text, not numbers.
        /// </summary>
        [SettingsAttributes(DefaultValue = (string)"10")]
        LinearServoTuningKey,
        [SettingsAttributes(DefaultValue = (string)"9")]
        RotationServoTuningKey,

        [SettingsAttributes(DefaultValue = (Boolean)false)]
        WaveServerEnabled,
        [SettingsAttributes(DefaultValue = (int)0)]
        YawRateConstant,

        [SettingsAttributes(DefaultValue = (string)"")]
        CustomImage,

        [SettingsAttributes(DefaultValue = (Boolean)false)]
        BypassDoorSwitch,

        [SettingsAttributes(DefaultValue = (float)5)]
        TimeoutRampMode,

        [SettingsAttributes(DefaultValue = (Boolean)true)]
        RampPitch,
        [SettingsAttributes(DefaultValue = (Boolean)true)]
        RampRoll,
        [SettingsAttributes(DefaultValue = (Boolean)true)]
        RampHeave,
        [SettingsAttributes(DefaultValue = (Boolean)true)]
        RampYaw,
        [SettingsAttributes(DefaultValue = (Boolean)true)]
        RampGForce,
        [SettingsAttributes(DefaultValue = (Boolean)true)]
        RampAltitude,
        [SettingsAttributes(DefaultValue = (Boolean)true)]
        RampAngle,
        [SettingsAttributes(DefaultValue = (Boolean)true)]
        RampSuspension,
        [SettingsAttributes(DefaultValue = (int)10)]
        RampStartPercent,
        /// <summary>
        /// (char)0 is the null character '\0', not the digit '0'.
        /// </summary>
        [SettingsAttributes(DefaultValue = (char)0)]
        CompassPort,
    }
}
