using System;

namespace PlatformCommon
{
    /// <summary>
    /// One servo: what the platform commands its drive (target, motion and home profiles, input
    /// mode) and what the drive last reported (Output). BellarexManager carries both to the drive.
    /// </summary>
    public class BellarexServoItem
    {
        public string Name;
        public int Index;
        public BellarexServoConfiguration Configuration;
        public BellarexServoOutput Output = new BellarexServoOutput();
        public bool InputEnabled;
        public BellarexInputMode InputMode = BellarexInputMode.Disabled;
        public long TargetCounts;
        /// <summary>The calibrated stroke above home and the centre, in inches (0 until calibrated).</summary>
        public double CalibrationInches;
        public double CenterInches;

        bool profileActive;
        double activeVelocity, activeAcceleration;
        double profileRatio = 1, homeRatio = 1, homeCurrentRatio = 1;

        /// <param name="index">The drive's index; -1 takes the next free one when added.</param>
        public BellarexServoItem(string name, BellarexServoConfiguration configuration, int index = -1)
        {
            Name = name;
            Configuration = configuration;
            Index = index;
            CenterInches = configuration.InchesCenter;
        }

        public BellarexServoType Type
        {
            get { return Configuration.Type; }
        }

        /// <summary>Counts per inch, or per degree for a rotation servo.</summary>
        public double CountsPerUnit
        {
            get { return Type == BellarexServoType.Linear ? Configuration.CountsPerInch : Configuration.CountsPerDegree; }
        }

        /// <summary>The reported position in inches (degrees).</summary>
        public double Position
        {
            get { return Output.Position / CountsPerUnit; }
        }

        public long ProfileVelocityCounts
        {
            get { return (long)((profileActive ? activeVelocity : Configuration.SpeedSafe) * profileRatio / 60.0 * CountsPerUnit); }
        }

        public long ProfileAccelerationCounts
        {
            get { return (long)((profileActive ? activeAcceleration : Configuration.AccelDecelSafe) * profileRatio * CountsPerUnit); }
        }

        public long HomeSpeedCounts
        {
            get { return (long)(Configuration.SpeedHome * homeRatio / 60.0 * CountsPerUnit); }
        }

        public long HomeAccelerationCounts
        {
            get { return (long)(Configuration.AccelDecelSafe * homeRatio * CountsPerUnit); }
        }

        /// <summary>The homing current in thousandths of the rated current.</summary>
        public long HomeCurrent
        {
            get { return (long)(1000 * homeCurrentRatio); }
        }

        public void SetPosProfileSafe()
        {
            profileActive = false;
            profileRatio = 1;
        }

        public void SetPosProfileActive()
        {
            profileActive = true;
            profileRatio = 1;
        }

        /// <summary>The active motion profile as the cueing profile gives it: per second and per second squared.</summary>
        public void SetPosProfileActiveConfiguration(double velocity, double acceleration)
        {
            activeVelocity = velocity * 60;
            activeAcceleration = acceleration;
        }

        /// <summary>Scales the selected motion profile (speed and acceleration) until the next selection.</summary>
        public void SetPosProfileRatio(double ratio)
        {
            profileRatio = ratio;
        }

        public void SetHomeProfile()
        {
            homeRatio = 1;
            homeCurrentRatio = 1;
        }

        public void SetHomeProfileRatio(double ratio)
        {
            homeRatio = ratio;
        }

        public void SetHomeProfileCurrentRatio(double ratio)
        {
            homeCurrentRatio = ratio;
        }

        /// <summary>The highest position a linear target may take: the calibrated stroke and the forward limit.</summary>
        public double InchesTop
        {
            get
            {
                double top = CalibrationInches > 0 ? Math.Min(Configuration.InchesMax, CalibrationInches) : Configuration.InchesMax;
                return Configuration.HasForwardLimit ? Math.Min(top, Configuration.InchesForwardLimit) : top;
            }
        }

        public double InchesBottom
        {
            get { return Configuration.HasReverseLimit ? Math.Max(Configuration.InchesMin, Configuration.InchesReverseLimit) : Configuration.InchesMin; }
        }

        /// <summary>Sets the target to inches + offset, kept inside the strut's travel.</summary>
        public void SetLinearPosInches(double inches, double offsetInches)
        {
            double position = Math.Max(InchesBottom, Math.Min(InchesTop, inches + offsetInches));
            TargetCounts = (long)Math.Round(position * Configuration.CountsPerInch);
        }

        public void SetRotationPosDegrees(double degrees)
        {
            TargetCounts = (long)Math.Round(degrees * Configuration.CountsPerDegree);
        }

        public bool IsDout(BellarexDout dout)
        {
            return (Output.DigitalOutputs & (long)dout) != 0;
        }

        public bool IsDin(BellarexDin din)
        {
            return (Output.DigitalInputs & (long)din) != 0;
        }

        /// <summary>The motion button's press latched by the drive's fast capture 1.</summary>
        public bool IsFastCapture1()
        {
            return (Output.StatusFlags & 0x2) != 0;
        }

        public bool IsReferenceFound
        {
            get { return (Output.StatusFlags & 0x1) != 0; }
        }

        public bool IsTargetReached
        {
            get { return (Output.StatusWord & 0x400) != 0; }
        }

        public bool IsHomeReached
        {
            get { return (Output.StatusWord & 0x1000) != 0; }
        }

        public bool IsZeroSpeed
        {
            get { return Output.Velocity == 0; }
        }

        public bool IsFaulted
        {
            get { return (Output.StatusWord & 0x08) != 0; }
        }

        public bool IsSwitchDisable
        {
            get { return (Output.StatusWord & 0x40) != 0; }
        }

        public bool IsOperationEnabled
        {
            get { return (Output.StatusWord & 0x6F) == 0x27; }
        }

        /// <summary>The drive is not in the state the platform put it in.</summary>
        public bool IsMismatch
        {
            get { return InputEnabled != IsOperationEnabled; }
        }
    }
}
