/*
 * Declares one platform family's value set as an enum whose members carry ProfileAttribute
 * metadata: display name, category, units, default and range, plus Simple for the entries of the
 * simple view. ProfileManager.GenerateAttributes reads this metadata by reflection and uses each
 * member's name as the key. GenerateDefaultProfile then builds the Default profile from the
 * DefaultValue entries. ProfileItem stores values under the same names, because an enum value's
 * ToString is its member name. Values are kept by name, so reordering members leaves saved
 * profiles intact but renaming a member does not.
 */
namespace PlatformCommon.Profile
{
    /// <summary>
    /// The profile values of the K01 platforms (Profile_01): the simple-mode client levels, the
    /// cueing scales and limits they set, the travel limits and the motion and filter values.
    /// </summary>
    public static class ProfileCommon
    {
        /// <summary>
        /// Members with no explicit numbers count up from 0 in declaration order. Renaming a member
        /// changes its key, so VerifyProfilesWithAttributes drops a saved value under the old name
        /// and gives the member its default. Display names repeat across categories (Pitch Scale,
        /// Roll Scale, Heave Scale and Heave Limit each appear twice); only the member name has to
        /// be unique.
        /// </summary>
        public enum Profile_01
        {
            /// <summary>
            /// The first eight entries are percentages from 0 to 100; only Overall Intensity
            /// defaults to 80, and the rest default to 50. SetValuePercent maps a percentage
            /// linearly onto Min..Max, so 80 percent here gives 0 + (100 - 0) * 0.8 = 80 before the
            /// attribute's Scale and Clamp are applied.
            /// </summary>
            [ProfileAttribute(Name = "Overall Intensity", Category = "Simple", Units = " pct", DefaultValue = 80.0, Min = 0.0, Max = 100.0, Simple = true)]
            ALLCLIENT_MAXCLIENTACCEL,
            [ProfileAttribute(Name = "Surge / Sway", Category = "Simple", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0, Simple = true)]
            ALLCLIENT_LINEARCLIENTACCEL,
            [ProfileAttribute(Name = "Heave and Bumps", Category = "Simple", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0, Simple = true)]
            ALLCLIENT_VERTICALCLIENTACCEL,
            [ProfileAttribute(Name = "Pitch", Category = "Simple", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0, Simple = true)]
            ALLCLIENT_PITCHCLIENTACCEL,
            [ProfileAttribute(Name = "Roll", Category = "Simple", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0, Simple = true)]
            ALLCLIENT_ROLLCLIENTACCEL,
            /// <summary>
            /// The Simple category ends after the next entry; of the later entries, only the first
            /// three of Limits set Simple = true.
            /// </summary>
            [ProfileAttribute(Name = "Current Limit", Category = "Simple", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0, Simple = true)]
            ALLCLIENT_ADDITIONALCURRENTLIMIT,
            [ProfileAttribute(Name = "Instant Limit", Category = "Simple", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0, Simple = true)]
            ALLCLIENT_INSTANTLIMIT,
            [ProfileAttribute(Name = "Sustained Limit", Category = "Simple", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0, Simple = true)]
            ALLCLIENT_SUSTAINEDLIMIT,
            /// <summary>
            /// Cueing scales are unitless factors from 0 to 2 with a default of 1, which is the
            /// midpoint of their range. So 50 percent through SetValuePercent gives 0 + 2 * 0.5 = 1
            /// before Scale, the same as the default.
            /// </summary>
            [ProfileAttribute(Name = "X Scale", Category = "Cueing", Units = "", DefaultValue = 1.0, Min = 0.0, Max = 2.0)]
            CUEING_X_ACCELSCALE,
            [ProfileAttribute(Name = "Y Scale", Category = "Cueing", Units = "", DefaultValue = 1.0, Min = 0.0, Max = 2.0)]
            CUEING_Y_ACCELSCALE,
            [ProfileAttribute(Name = "Z Scale", Category = "Cueing", Units = "", DefaultValue = 1.0, Min = 0.0, Max = 2.0)]
            CUEING_Z_ACCELSCALE,
            [ProfileAttribute(Name = "Heave Scale", Category = "Cueing", Units = "", DefaultValue = 1.0, Min = 0.0, Max = 2.0)]
            CUEING_HEAVE_ACCELSCALE,
            [ProfileAttribute(Name = "Pitch Scale", Category = "Cueing", Units = "", DefaultValue = 1.0, Min = 0.0, Max = 2.0)]
            CUEING_PITCH_ACCELSCALE,
            [ProfileAttribute(Name = "Pitchtilt Scale", Category = "Cueing", Units = "", DefaultValue = 1.0, Min = 0.0, Max = 2.0)]
            CUEING_PITCHTILT_ACCELSCALE,
            [ProfileAttribute(Name = "Roll Scale", Category = "Cueing", Units = "", DefaultValue = 1.0, Min = 0.0, Max = 2.0)]
            CUEING_ROLL_ACCELSCALE,
            [ProfileAttribute(Name = "Rolltilt Scale", Category = "Cueing", Units = "", DefaultValue = 1.0, Min = 0.0, Max = 2.0)]
            CUEING_ROLLTILT_ACCELSCALE,
            [ProfileAttribute(Name = "Bump Scale", Category = "Cueing", Units = "", DefaultValue = 1.0, Min = 0.0, Max = 2.0)]
            CUEING_BUMP_ACCELSCALE,
            [ProfileAttribute(Name = "Vibration Scale", Category = "Cueing", Units = "", DefaultValue = 1.0, Min = 0.0, Max = 2.0)]
            CUEING_VIBRATION_ACCELSCALE,
            /// <summary>
            /// Cueing current limits cover twelve axes, two more than the scales above: Yaw and
            /// Spin have a limit but no scale. Each runs from 0 to 100 pct with a default of 50.
            /// </summary>
            [ProfileAttribute(Name = "X Current Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_X_CURRENTLIMIT,
            [ProfileAttribute(Name = "Y Current Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_Y_CURRENTLIMIT,
            [ProfileAttribute(Name = "Z Current Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_Z_CURRENTLIMIT,
            [ProfileAttribute(Name = "Heave Current Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_HEAVE_CURRENTLIMIT,
            [ProfileAttribute(Name = "Pitch Current Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_PITCH_CURRENTLIMIT,
            [ProfileAttribute(Name = "Pitchtilt Current Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_PITCHTILT_CURRENTLIMIT,
            [ProfileAttribute(Name = "Roll Current Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_ROLL_CURRENTLIMIT,
            [ProfileAttribute(Name = "Rolltilt Current Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_ROLLTILT_CURRENTLIMIT,
            [ProfileAttribute(Name = "Bump Current Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_BUMP_CURRENTLIMIT,
            [ProfileAttribute(Name = "Vibration Current Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_VIBRATION_CURRENTLIMIT,
            [ProfileAttribute(Name = "Yaw Current Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_YAW_CURRENTLIMIT,
            [ProfileAttribute(Name = "Spin Current Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_SPIN_CURRENTLIMIT,
            /// <summary>
            /// Instant limits exist only for X, Y, Roll and Spin; all run from 0 to 100 pct and
            /// default to 50.
            /// </summary>
            [ProfileAttribute(Name = "X Instant Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_X_INSTANTLIMIT,
            [ProfileAttribute(Name = "Y Instant Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_Y_INSTANTLIMIT,
            [ProfileAttribute(Name = "Roll Instant Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_ROLL_INSTANTLIMIT,
            [ProfileAttribute(Name = "Spin Instant Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_SPIN_INSTANTLIMIT,
            /// <summary>
            /// Sustained limits exist only for Y, Z, Roll and Rolltilt, and Y also has a separate
            /// sustained tilt limit below.
            /// </summary>
            [ProfileAttribute(Name = "Y Sustained Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_Y_SUSTAINEDLIMIT,
            [ProfileAttribute(Name = "Z Sustained Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_Z_SUSTAINEDLIMIT,
            [ProfileAttribute(Name = "Roll Sustained Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_ROLL_SUSTAINEDLIMIT,
            [ProfileAttribute(Name = "Rolltilt Sustained Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_ROLLTILT_SUSTAINEDLIMIT,
            [ProfileAttribute(Name = "Y Sustained Tilt Limit", Category = "Cueing", Units = " pct", DefaultValue = 50.0, Min = 0.0, Max = 100.0)]
            CUEING_Y_SUSTAINEDTILTLIMIT,
            /// <summary>
            /// Limits gives heave travel in inches (0 to 6, default 3) and pitch and roll in
            /// degrees (0 to 30, default 15). These three set Simple = true outside the Simple
            /// category, so Category and Simple are independent.
            /// </summary>
            [ProfileAttribute(Name = "Heave Limit", Category = "Limits", Units = " in", DefaultValue = 3.0, Min = 0.0, Max = 6.0, Simple = true)]
            LIMITS_HEAVELIMIT,
            [ProfileAttribute(Name = "Pitch Limit", Category = "Limits", Units = " deg", DefaultValue = 15.0, Min = 0.0, Max = 30.0, Simple = true)]
            LIMITS_PITCHLIMIT,
            [ProfileAttribute(Name = "Roll Limit", Category = "Limits", Units = " deg", DefaultValue = 15.0, Min = 0.0, Max = 30.0, Simple = true)]
            LIMITS_ROLLLIMIT,
            /// <summary>
            /// This is the only percentage whose minimum is not 0. SetValuePercent maps 0 percent
            /// to 10 and 50 percent to 10 + 90 * 0.5 = 55 before Scale.
            /// </summary>
            [ProfileAttribute(Name = "Strut Usage", Category = "Limits", Units = " pct", DefaultValue = 95.0, Min = 10.0, Max = 100.0)]
            LIMITS_STRUTUSAGE,
            /// <summary>
            /// The only entry with a negative minimum: it runs from -3 to 3 in, and its default of
            /// 0 sits at the midpoint.
            /// </summary>
            [ProfileAttribute(Name = "Heave Height Offset", Category = "Motion", Units = " in", DefaultValue = 0.0, Min = -3.0, Max = 3.0)]
            HeaveHeightOffset,
            /// <summary>
            /// Motion velocities and accelerations have positive minimums (1 or 10), so 0 is
            /// outside their range. For example, 50 percent of Strut Velocity gives 1 + 39 * 0.5 =
            /// 20.5, not the default of 20.
            /// </summary>
            [ProfileAttribute(Name = "Strut Velocity", Category = "Motion", Units = " in/s", DefaultValue = 20.0, Min = 1.0, Max = 40.0)]
            MotionActiveVelocity,
            [ProfileAttribute(Name = "Strut Acceleration", Category = "Motion", Units = " in/s2", DefaultValue = 200.0, Min = 10.0, Max = 1000.0)]
            MotionActiveAcceleration,
            [ProfileAttribute(Name = "Rotation Velocity", Category = "Motion", Units = " deg/s", DefaultValue = 180.0, Min = 1.0, Max = 720.0)]
            RotationActiveVelocity,
            [ProfileAttribute(Name = "Rotation Acceleration", Category = "Motion", Units = " deg/s2", DefaultValue = 720.0, Min = 10.0, Max = 3600.0)]
            RotationActiveAcceleration,
            /// <summary>
            /// Master entries are unitless. Filter and Percentage have wider ranges (0 to 30 and 0
            /// to 20); the rest are fractions from 0 to 1.
            /// </summary>
            [ProfileAttribute(Name = "Master Filter", Category = "Master", Units = "", DefaultValue = 2.0, Min = 0.0, Max = 30.0)]
            MasterFilter,
            [ProfileAttribute(Name = "Master Percentage", Category = "Master", Units = "", DefaultValue = 8.0, Min = 0.0, Max = 20.0)]
            MasterPercentage,
            [ProfileAttribute(Name = "Master Current Limit", Category = "Master", Units = "", DefaultValue = 0.8, Min = 0.0, Max = 1.0)]
            MasterCurrentLimitPercentage,
            [ProfileAttribute(Name = "Master Limit", Category = "Master", Units = "", DefaultValue = 0.8, Min = 0.0, Max = 1.0)]
            MasterLimitPercentage,
            [ProfileAttribute(Name = "Master Current Pitch", Category = "Master", Units = "", DefaultValue = 0.8, Min = 0.0, Max = 1.0)]
            MasterCurrentPitchPercentage,
            [ProfileAttribute(Name = "Master Gain", Category = "Master", Units = "", DefaultValue = 0.9, Min = 0.0, Max = 1.0)]
            MasterGainPercentage,
            [ProfileAttribute(Name = "Master Acceleration", Category = "Master", Units = "", DefaultValue = 0.7, Min = 0.0, Max = 1.0)]
            MasterAcceleration,
            /// <summary>
            /// The Scale category holds fractions from 0 to 1 with a different default per axis
            /// (0.2, 0.25, 0.5). Its keys stay separate from the Cueing scales even though the
            /// display names repeat.
            /// </summary>
            [ProfileAttribute(Name = "Pitch Scale", Category = "Scale", Units = "", DefaultValue = 0.2, Min = 0.0, Max = 1.0)]
            ScalePitch,
            [ProfileAttribute(Name = "Roll Scale", Category = "Scale", Units = "", DefaultValue = 0.25, Min = 0.0, Max = 1.0)]
            ScaleRoll,
            [ProfileAttribute(Name = "Heave Scale", Category = "Scale", Units = "", DefaultValue = 0.5, Min = 0.0, Max = 1.0)]
            ScaleHeave,
            /// <summary>
            /// In the Filter category, HeaveLimit uses inches and the same 0 to 6 range as
            /// LIMITS_HEAVELIMIT but defaults to 0.75, and it is a separate key.
            /// </summary>
            [ProfileAttribute(Name = "Heave Filter", Category = "Filter", Units = "", DefaultValue = 1.0, Min = 0.0, Max = 30.0)]
            HeaveFilter,
            [ProfileAttribute(Name = "Heave Limit", Category = "Filter", Units = " in", DefaultValue = 0.75, Min = 0.0, Max = 6.0)]
            HeaveLimit,
            [ProfileAttribute(Name = "Heave Acceleration", Category = "Filter", Units = "", DefaultValue = 0.9, Min = 0.0, Max = 1.0)]
            HeaveAcceleration,
            /// <summary>
            /// Filter 2 has the widest range of the filters, 0 to 3000, with a default of 1200.
            /// </summary>
            [ProfileAttribute(Name = "Filter 2", Category = "Filter", Units = "", DefaultValue = 1200.0, Min = 0.0, Max = 3000.0)]
            Filter2,
            [ProfileAttribute(Name = "Roll Filter", Category = "Filter", Units = "", DefaultValue = 25.0, Min = 0.0, Max = 100.0)]
            RollFilter,
            /// <summary>
            /// In the Velocity category, the roll, pitch and heave velocities carry units, while
            /// the Max Delta entries below are unitless.
            /// </summary>
            [ProfileAttribute(Name = "Roll Velocity", Category = "Velocity", Units = " deg/s", DefaultValue = 30.0, Min = 0.0, Max = 100.0)]
            RollDefaultVelocity,
            [ProfileAttribute(Name = "Pitch Velocity", Category = "Velocity", Units = " deg/s", DefaultValue = 5.5, Min = 0.0, Max = 30.0)]
            PitchDefaultVelocity,
            [ProfileAttribute(Name = "Heave Velocity", Category = "Velocity", Units = " in/s", DefaultValue = 5.75, Min = 0.0, Max = 30.0)]
            VertDefaultVelocity,
            [ProfileAttribute(Name = "Max Delta Pitch", Category = "Velocity", Units = "", DefaultValue = 5.5, Min = 0.0, Max = 30.0)]
            MaxDeltaPitch,
            [ProfileAttribute(Name = "Max Delta Roll", Category = "Velocity", Units = "", DefaultValue = 25.0, Min = 0.0, Max = 100.0)]
            MaxDeltaRoll,
            /// <summary>
            /// MaxDeltaVert has the largest range of all entries, 0 to 6000, with a default of
            /// 1000.
            /// </summary>
            [ProfileAttribute(Name = "Max Delta Heave", Category = "Velocity", Units = "", DefaultValue = 1000.0, Min = 0.0, Max = 6000.0)]
            MaxDeltaVert
        }
    }
}
