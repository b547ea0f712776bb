/*
 * Configures one variant of the K01 platform family as a two-strut rig that moves in pitch and
 * roll only. Each override runs the base step first and then replaces only the values that differ
 * for this variant. The linear servo configuration is the shared piece: SetupServosBase fills in
 * its counts and speeds, SetupServos hands it to both servo items, and SetupGeometry copies its
 * inch limits into the geometry. Because SetupGeometry copies those limits when it runs, changes
 * made to the servo configuration afterwards do not reach either geometry manager.
 */
using PlatformCommon;
using PlatformCommon.Profile;
using System.Windows.Media.Media3D;

namespace Platforms.Variant.Bellarex201
{
    public class Platform : Base.K01.PlatformK01
    {
        public override PlatformDescription Description
        {
            get
            {
                // A new description object is built on every read, so changing the returned
                // instance does not alter what later reads return.
                return new PlatformDescription
                {
                    Type = "202",
                    Variant = "202 (Series 6)",
                    Base = "K01",
                    Description = "Series 6 202 2DOF with No Limits",
                    Caps = "Pitch, Roll",
                    HardwareRevision = "K",
                };
            }
        }

        public override System.Drawing.Bitmap Image
        {
            get
            {
                return Resource._202;
            }
        }

        public override string Key
        {
            get
            {
                // This key is separate from the Type text in the description ("202"), so it has to
                // be changed on its own if the variant is renamed.
                return "K202";
            }
        }

        public override void SetupSettingsAttributes()
        {
            base.SetupSettingsAttributes();

            Settings.GetAttributes(Base.K01.SettingsK01.NetworkRateKey).DefaultValue = "8ms";
            // This default matches StrutCalibrationInchesDefault in SetupConfiguration, and both
            // have to stay within StrutCalibrationInchesMax of 15.
            Settings.GetAttributes(Base.K01.SettingsK01.ForceCalibrationInches).DefaultValue = 11.5;
        }

        public override void SetupConfiguration()
        {
            base.SetupConfiguration();

            Configuration.UseCenterPark = true;
            // The geometry flags combine pitch, roll and NoLimits, with no heave flag, matching
            // the "Pitch, Roll" caps in the description.
            Configuration.HasGeometry = ProfileGeometry.HasPitch | ProfileGeometry.HasRoll | ProfileGeometry.NoLimits;
            Configuration.HasFanRelay = false;
            Configuration.HasThermal = false;
            Configuration.HasDoorBelt = true;
            Configuration.HasMotionButton = true;
            Configuration.MasterServoID = 0;

            Configuration.StrutCalibrationInchesDefault = 11.5;
            Configuration.StrutCalibrationInchesMax = 15;
        }

        public override void SetupServos()
        {
            base.SetupServos();

            // The list is cleared so that no servos the base step added remain, leaving exactly
            // the two struts that the geometry expects.
            Servo.Items.Clear();
            Servo.Add(new BellarexServoItem("LEFT", this.ServoConfigurationLinearBase, -1));
            Servo.Add(new BellarexServoItem("RIGHT", this.ServoConfigurationLinearBase, -1));

            // Three tuning entries that the base step registered are removed by key, so they are
            // not offered for this variant.
            Servo.RemoveTuning("10");
            Servo.RemoveTuning("11");
            Servo.RemoveTuning("12");
        }

        public override void SetupGeometry()
        {
            base.SetupGeometry();

            //Geometry Configuration
            Configuration.GeometryBase.StrutCount = 2;
            // Strut travel comes from the linear servo configuration, so that configuration must
            // already hold its final inch values when this runs.
            Configuration.GeometryBase.StrutMinInches = this.ServoConfigurationLinearBase.InchesMin;
            Configuration.GeometryBase.StrutMaxInches = this.ServoConfigurationLinearBase.InchesMax;
            Configuration.GeometryBase.StrutCenterInches = this.ServoConfigurationLinearBase.InchesCenter;
            Configuration.GeometryBase.StrutBottomLimitInches = 0.0;
            Configuration.GeometryBase.StrutTopLimitInches = 0.0;
            Configuration.GeometryBase.StrutUsagePercentage = 100.0;
            Configuration.GeometryBase.LegHeightInches = 30.0;
            Configuration.GeometryBase.PitchMinDegrees = -18.0;
            Configuration.GeometryBase.PitchMaxDegrees = 18.0;
            Configuration.GeometryBase.RollMinDegrees = -18.0;
            Configuration.GeometryBase.RollMaxDegrees = 18.0;
            Configuration.GeometryBase.HeaveMinInches = -5.75;
            Configuration.GeometryBase.HeaveMaxInches = 5.75;
            // Both joint arrays are sized from StrutCount, so the count must match the two indexed
            // assignments. With count 2, indexes 0 and 1 are filled, and a lower count would make
            // index 1 out of range.
            Configuration.GeometryBase.BaseJointPoints = new Vector3D[Configuration.GeometryBase.StrutCount];
            // Base joints sit at x = ±14.5, which puts them 29 inches apart, while the platform
            // joints below sit at ±10, which is 20 inches apart. Every joint shares y = 0 and z =
            // 58.
            Configuration.GeometryBase.BaseJointPoints[0] = new Vector3D(-14.5, 0.00, 58.00);
            Configuration.GeometryBase.BaseJointPoints[1] = new Vector3D(14.5, 0.00, 58.00);

            Configuration.GeometryBase.PlatformJointPoints = new Vector3D[Configuration.GeometryBase.StrutCount];
            Configuration.GeometryBase.PlatformJointPoints[0] = new Vector3D(-10.00, 0.00, 58.00);
            Configuration.GeometryBase.PlatformJointPoints[1] = new Vector3D(10.00, 0.00, 58.00);
            Configuration.GeometryBase.HasNoseIntersection = false;
            Configuration.GeometryBase.FudgeRollLeft = 0.0;
            Configuration.GeometryBase.FudgeRollRight = 0.0;
            Configuration.GeometryBase.FudgePitchDown = 0;
            Configuration.GeometryBase.FudgePitchUp = 0;
            // The period is copied as a value, so a later change to Configuration.Period_ms does
            // not reach the geometry managers built below.
            Configuration.GeometryBase.Period_ms = Configuration.Period_ms;
            // Each manager gets its own GeometryConfiguration built from the same GeometryBase, so
            // both start from identical geometry.
            Geometry = new GeometryManager(new GeometryConfiguration(Configuration.GeometryBase), true);
            GeometryForward = new GeometryManager(new GeometryConfiguration(Configuration.GeometryBase), true);
        }

        public override void SetupServosBase()
        {
            base.SetupServosBase();

            ServoConfigurationLinearBase.CountsPerInch = 10000;
            // Home offset and following-error limits are given in counts. With 10000 counts per
            // inch, the home offset is 0.25 × 10000 = 2500 counts, and both error limits are 2.0 ×
            // 10000 = 20000 counts, which is two inches of travel.
            ServoConfigurationLinearBase.OffsetHome = ServoConfigurationLinearBase.CountsPerInch * 0.25;
            ServoConfigurationLinearBase.SpeedHome = 75;
            ServoConfigurationLinearBase.AccelDecelSafe = 5.0;
            ServoConfigurationLinearBase.SpeedSafe = 75;
            ServoConfigurationLinearBase.MaxFollowingError = ServoConfigurationLinearBase.CountsPerInch * 2.0;
            ServoConfigurationLinearBase.MaxComFollowingError = ServoConfigurationLinearBase.CountsPerInch * 2.0;
        }

        public override void SetupProfileAttributes()
        {
            base.SetupProfileAttributes();
            ProfileAttribute attr;

            // These calls change attribute defaults and maxima only. The "Default - High" profile
            // below sets its own values, such as MasterLimitPercentage at 0.85 instead of 0.8 and
            // HeaveLimit at 2.00 instead of 0.75.
            Profile.GetAttributes(ProfileCommon.Profile_01.MasterFilter).DefaultValue = 2.0;
            Profile.GetAttributes(ProfileCommon.Profile_01.MasterFilter).Max = 60;
            Profile.GetAttributes(ProfileCommon.Profile_01.MasterCurrentPitchPercentage).DefaultValue = 0.8;
            Profile.GetAttributes(ProfileCommon.Profile_01.MasterPercentage).DefaultValue = 8.000;
            Profile.GetAttributes(ProfileCommon.Profile_01.MasterCurrentLimitPercentage).DefaultValue = 0.8;
            Profile.GetAttributes(ProfileCommon.Profile_01.MasterLimitPercentage).DefaultValue = 0.8;
            Profile.GetAttributes(ProfileCommon.Profile_01.ScalePitch).DefaultValue = 0.2;
            Profile.GetAttributes(ProfileCommon.Profile_01.HeaveFilter).DefaultValue = 1.0;

            // The attribute object is kept in a variable so that its default and its maximum can
            // both be set from a single lookup.
            attr = Profile.GetAttributes(ProfileCommon.Profile_01.Filter2);
            // The profile item below sets Filter2 to 3200, which is above this default of 1200 and
            // still below this maximum of 6000.
            attr.DefaultValue = 1200.0;
            attr.Max = 6000;
       
            Profile.GetAttributes(ProfileCommon.Profile_01.ScaleRoll).DefaultValue = 0.25;
            attr = Profile.GetAttributes(ProfileCommon.Profile_01.RollDefaultVelocity);
            attr.DefaultValue = 30.0;
            attr.Max = 460;
            attr = Profile.GetAttributes(ProfileCommon.Profile_01.MaxDeltaPitch);
            attr.DefaultValue = 5.5;
            attr.Max = 70;
            attr = Profile.GetAttributes(ProfileCommon.Profile_01.PitchDefaultVelocity);
            attr.DefaultValue = 5.5;
            attr.Max = 70;
          
            attr = Profile.GetAttributes(ProfileCommon.Profile_01.MaxDeltaRoll);
            attr.DefaultValue = 25.0;
            attr.Max = 350; 
            attr = Profile.GetAttributes(ProfileCommon.Profile_01.RollFilter);
            attr.DefaultValue = 25.0;
            attr.Max = 350;
        
            Profile.GetAttributes(ProfileCommon.Profile_01.MaxDeltaVert).Max = 12000;
            Profile.GetAttributes(ProfileCommon.Profile_01.VertDefaultVelocity).DefaultValue = 5.75;

            Profile.GetAttributes(ProfileCommon.Profile_01.HeaveLimit).DefaultValue = 0.75;  
        }

        public override void SetupProfileDefaults(bool extraDefaults)
        {
            // The base is always called with false here, so the extraDefaults value passed in is
            // not forwarded.
            base.SetupProfileDefaults(false);

            // DefaultProfile
            ProfileItem item = new ProfileItem("Default - High", Profile.DefaultProfile, true);
            item.SetValue(ProfileCommon.Profile_01.MasterFilter, 2.0);
            item.SetValue(ProfileCommon.Profile_01.MasterPercentage, 8.000);
            item.SetValue(ProfileCommon.Profile_01.MasterCurrentLimitPercentage, 0.8); //Inow
            item.SetValue(ProfileCommon.Profile_01.MasterLimitPercentage, 0.85); //L
            item.SetValue(ProfileCommon.Profile_01.MasterCurrentPitchPercentage, 0.85); //i
            item.SetValue(ProfileCommon.Profile_01.MasterGainPercentage, 0.95);

            item.SetValue(ProfileCommon.Profile_01.ScaleHeave, 0.50);
            item.SetValue(ProfileCommon.Profile_01.HeaveLimit, 2.00);
            item.SetValue(ProfileCommon.Profile_01.HeaveAcceleration, 0.95);
            item.SetValue(ProfileCommon.Profile_01.MasterAcceleration, 0.70);
            item.SetValue(ProfileCommon.Profile_01.Filter2, 3200);

            // The item is added after all of its values are set, so the profile holds the full set
            // of values.
            Profile.Add(item, false, true);
        }

        public override void SetupActions()
        {
            base.SetupActions();

            // The action the base step registered under "settle" is looked up and removed, so it
            // is not offered on this variant.
            Action.Items.Remove(Action.Get("settle"));
        }
    }
}
