namespace PlatformCommon
{
    public delegate void ConfigurationEventHandler();

    /// <summary>
    /// What the platform model is and has: timing, hardware, strut calibration and the geometry
    /// base. The platform fills it in its SetupConfiguration; a calibration change raises Changed.
    /// </summary>
    public class ConfigurationManager
    {
        public event ConfigurationEventHandler Changed;

        public double Period_ms { get; set; } = 5;
        public double DataRecord_ms { get; set; } = 5;
        public int PerfSamples { get; set; } = 100;
        public int CueingHistorySample_ct { get; set; } = 1000;
        public int ServoHistorySample_ct { get; set; } = 1000;
        public bool HasAutoResync { get; set; }
        public double AutoResyncThresh { get; set; } = 50;
        public bool UseCueingThread { get; set; }

        public bool HasFanRelay { get; set; }
        public bool HasMotionButton { get; set; }
        public bool HasDoorBelt { get; set; }
        public bool HasThermal { get; set; }
        public bool HasEStop { get; set; }
        public bool HasHWInterlock { get; set; }
        public bool HasTether { get; set; }
        public bool HasABS { get; set; }
        public bool HasFan { get; set; }
        public bool UseInstance { get; set; } = true;
        public bool UseCenterPark { get; set; }
        public bool ReverseServoOrder { get; set; }
        public bool SkipCalibration { get; set; }
        public ProfileGeometry HasGeometry { get; set; } = ProfileGeometry.HasPitch | ProfileGeometry.HasRoll | ProfileGeometry.HasYaw | ProfileGeometry.HasHeave;
        public int MasterServoID { get; set; }
        public Debouncer DoorBitDebouncer { get; set; } = new Debouncer(10);

        public double StrutCalibrationInches { get; set; }
        public double StrutCenterInches { get; set; }
        public bool StrutCalibrationForced { get; set; }
        public double StrutCalibrationInchesDefault { get; set; } = 12;
        public double StrutCalibrationInchesMax { get; set; } = 15;

        public GeometryConfiguration GeometryBase { get; set; } = new GeometryConfiguration();

        /// <summary>
        /// The X01 series: limit switches on the struts, the linear servos' configuration, a
        /// calibration range fixed by the model rather than set by the ForceCalibration setting,
        /// inverted limit switches and the rotation centre sensor on the extended IO.
        /// </summary>
        public bool HasLimits { get; set; }
        public bool HasFixedCalibration { get; set; }
        public bool HasInvertedLimits { get; set; }
        public bool HasExtendedIOCenter { get; set; }
        public BellarexServoConfiguration ServoLinearBase { get; set; }


        /// <summary>
        /// Turns resync on a slow command on or off, with its threshold in ms.
        /// </summary>
        public void SetAutoResync(bool enabled, int thresholdMs)
        {
            HasAutoResync = enabled;
            AutoResyncThresh = thresholdMs;
        }

        public bool IsCalibrationValid(double inches)
        {
            return inches > 0 && inches <= StrutCalibrationInchesMax && (!HasFixedCalibration || inches == StrutCalibrationInchesDefault);
        }

        /// <summary>
        /// The model's calibration range: the default, the largest valid range and the range in use.
        /// </summary>
        public void SetDefaultRange(double inches)
        {
            StrutCalibrationInchesDefault = inches;
            StrutCalibrationInchesMax = inches;
            SetCalibration(inches);
        }

        /// <summary>
        /// Sets the calibrated strut range; the struts centre in the middle of it.
        /// </summary>
        public void SetCalibration(double inches)
        {
            StrutCalibrationInches = inches;
            StrutCenterInches = inches / 2.0;
            Changed?.Invoke();
        }

        public void SetDefaultCalibration()
        {
            SetCalibration(StrutCalibrationInchesDefault);
        }
    }
}
