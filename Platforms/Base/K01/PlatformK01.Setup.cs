/*
 * Builds PlatformK01's managers through a chain of virtual Setup* methods that variants can
 * override one at a time. SetupStatus creates the log first, because every later step writes to
 * it. SetupInitClose hooks the init and close requests. SetupObjects then runs the remaining steps
 * in a fixed order, each reading what earlier steps left in shared properties: Settings feed
 * Configuration, the linear servo base feeds the servos and the geometry, the servo list sizes the
 * statistics, and the manager from SetupProfileAttributes is filled by SetupProfile. The defaults
 * are three linear struts and one rotation drive.
 */
using System;
using System.IO;
using System.Windows.Media.Media3D;
using PlatformCommon;
using PlatformCommon.Galil;
using PlatformCommon.Interface;
using PlatformCommon.Profile;

namespace Platforms.Base.K01
{
    /// <summary>
    /// The set-up of PlatformK01: the managers it builds on init, in order, and the virtual
    /// Setup* steps the variants override. The defaults are the 401CR (three struts LEFT, RIGHT,
    /// REAR and the ROTATION drive).
    /// </summary>
    public abstract partial class PlatformK01 : IPlatform
    {
        /// <summary>
        /// Must run before any other Setup* step, since each of them ends with Log.Add and the
        /// catch in SetupObjects logs through it.
        /// </summary>
        public virtual void SetupStatus()
        {
            Log = new LogManager();
            Log.Add("Status Manager Initialized", LogType.Init);
        }

        public virtual void SetupInitClose()
        {
            InitClose = new InitCloseManager();
            InitClose.InitRequest += InitClose_Init;
            InitClose.CloseRequest += InitClose_Close;
            Log.Add("InitClose Manager Initialized", LogType.Init);
        }

        /// <summary>
        /// Builds every manager (INIT step 2). Order matters: settings and configuration first,
        /// the servo bases before the servos, the servos before geometry, cueing, statistics and
        /// the actions, profile attributes before the profiles. IsInitialized turns true last.
        /// </summary>
        public virtual void SetupObjects()
        {
            try
            {
                // IsInitialized stays false if any step throws. The exception is logged and
                // rethrown with its stack intact by the bare throw.
                IsInitialized = false;

                SetupSettings();
                SetupConfiguration();
                Parameter = new ParameterManager();

                SetupServosBase();
                SetupServos();
                SetupGeometry();

                SetupState();
                SetupStatistics();
                Session = new SessionManager();
                SetupFaults();
                SetupNetwork();
                SetupBellarex();
                Command = new CommandManager();
                SetupCueing();
                UpdateCueingSettings();
                UpdateServoTuning();
                UpdateGeometryRelay();
                UpdateAudio();

                SetupActions();

                SetupProfileAttributes();
                SetupProfile();
                SetupPreferredProfile();

                TelemetryInfo = new TelemetryInfo();

                SetupPerformance();
                SetupPages();

                // Hooked only after every manager exists, so configuration changes made during
                // setup never reach Configuration_Changed.
                Configuration.Changed += Configuration_Changed;

                IsInitialized = true;
            }
            catch (Exception e)
            {
                Log.Add("Exception: " + e.Message, LogType.Error);
                throw;
            }
        }

        /// <summary>
        /// Settings of Platforms/&lt;Name&gt;/Settings.xml, over the defaults the variant sets.
        /// </summary>
        public virtual void SetupSettings()
        {
            Settings = new SettingsManager();
            // Subscribed before the defaults and the file are applied, so any change events those
            // raise already reach Settings_Changed.
            Settings.SettingsChanged += Settings_Changed;
            // Attributes first, defaults from them next, then the saved values load over the
            // defaults.
            SetupSettingsAttributes();
            Settings.GenerateDefaultSettings();
            LoadSettings();
            Log.Add("Settings Manager Initialized");
        }

        public virtual void SetupSettingsAttributes()
        {
            Settings.GenerateAttributes(typeof(SettingsK01));
        }

        public virtual void SetupConfiguration()
        {
            // Period_ms of 5 is also copied into the geometry. Strut calibration defaults to 12
            // inches with a 15 inch maximum.
            Configuration = new ConfigurationManager
            {
                Period_ms = 5,
                DataRecord_ms = 5,
                HasFanRelay = true,
                HasMotionButton = true,
                HasDoorBelt = true,
                HasThermal = true,
                HasEStop = true,
                HasHWInterlock = true,
                MasterServoID = 0,
                StrutCalibrationInchesDefault = 12,
                StrutCalibrationInchesMax = 15
            };
            // Reads Settings, so SetupSettings must have run, which SetupObjects ensures by
            // calling it first.
            Configuration.SetAutoResync(Settings.GetBool(SettingsK01.AutoResync), Settings.GetInt(SettingsK01.AutoResyncDelay));
            Log.Add("Configuration Manager Initialized");
        }

        public virtual void SetupServosBase()
        {
            ServoConfigurationBase = new BellarexServoConfiguration();

            ServoConfigurationLinearBase = new BellarexServoConfiguration();
            ServoConfigurationLinearBase.Type = BellarexServoType.Linear;
            // At 10000 counts per inch, the home offset is 2500 counts (a quarter inch) and both
            // following-error limits are 20000 counts (2 inches). The travel is 0 to 12 inches,
            // centred at 6.
            ServoConfigurationLinearBase.CountsPerInch = 10000;
            ServoConfigurationLinearBase.OffsetHome = ServoConfigurationLinearBase.CountsPerInch * 0.25;
            ServoConfigurationLinearBase.SpeedHome = 75;
            ServoConfigurationLinearBase.AccelDecelSafe = 5.0;
            ServoConfigurationLinearBase.SpeedSafe = 75;
            ServoConfigurationLinearBase.MaxFollowingError = ServoConfigurationLinearBase.CountsPerInch * 2.0;
            ServoConfigurationLinearBase.MaxComFollowingError = ServoConfigurationLinearBase.CountsPerInch * 2.0;
            ServoConfigurationLinearBase.InchesMin = 0;
            ServoConfigurationLinearBase.InchesMax = 12;
            ServoConfigurationLinearBase.InchesCenter = 6;

            ServoConfigurationRotationBase = new BellarexServoConfiguration();
            // The rotation base sets only its Type and keeps every other default.
            ServoConfigurationRotationBase.Type = BellarexServoType.Rotation;
        }

        public virtual void SetupServos()
        {
            Servo = new BellarexServoManager();
            // All three struts take the same linear base configuration. The order LEFT, RIGHT,
            // REAR matches the order of the joint points in SetupGeometry.
            Servo.Add(new BellarexServoItem("LEFT", ServoConfigurationLinearBase, -1));
            Servo.Add(new BellarexServoItem("RIGHT", ServoConfigurationLinearBase, -1));
            Servo.Add(new BellarexServoItem("REAR", ServoConfigurationLinearBase, -1));
            Servo.Add(new BellarexServoItem("ROTATION", ServoConfigurationRotationBase, -1));
            Log.Add("Servo Manager Initialized");
        }

        /// <summary>
        /// The 401CR: two front struts and one rear strut under the seat.
        /// </summary>
        public virtual void SetupGeometry()
        {
            GeometryConfiguration g = Configuration.GeometryBase;
            // Counts only linear servos, so the default gives 3 struts and ROTATION is left out,
            // matching the three points in each joint array.
            g.StrutCount = Servo.GetCountByType(BellarexServoType.Linear);
            g.StrutMinInches = ServoConfigurationLinearBase.InchesMin;
            g.StrutMaxInches = ServoConfigurationLinearBase.InchesMax;
            g.StrutCenterInches = ServoConfigurationLinearBase.InchesCenter;
            g.StrutBottomLimitInches = 0.0;
            g.StrutTopLimitInches = 0.0;
            g.StrutUsagePercentage = 100.0;
            g.LegHeightInches = 30.0;
            g.PitchMinDegrees = -15.0;
            g.PitchMaxDegrees = 15.0;
            g.RollMinDegrees = -15.0;
            g.RollMaxDegrees = 15.0;
            g.HeaveMinInches = -5.0;
            g.HeaveMaxInches = 5.0;
            // X is ±14.5 at the base and ±10 at the platform for the two struts at z = +20. The
            // third strut sits on the centreline at z = -20, and every point has y = 0.
            g.BaseJointPoints = new[] { new Vector3D(-14.5, 0.0, 20.0), new Vector3D(14.5, 0.0, 20.0), new Vector3D(0.0, 0.0, -20.0) };
            g.PlatformJointPoints = new[] { new Vector3D(-10.0, 0.0, 20.0), new Vector3D(10.0, 0.0, 20.0), new Vector3D(0.0, 0.0, -20.0) };
            g.Period_ms = Configuration.Period_ms;
            // Geometry and GeometryForward are built from the same settings g.
            Geometry = new GeometryManager(new GeometryConfiguration(g), true);
            GeometryForward = new GeometryManager(new GeometryConfiguration(g), true);
            Log.Add("Geometry Manager Initialized");
        }

        public virtual void SetupState()
        {
            State = new StateManager();
            State.StateLocked += State_Locked;
            State.StateUnlocked += State_Unlocked;
            State.StateChanged += State_Changed;
            State.StateEnableChanged += State_EnableChanged;
            State.StateChangeReset += State_ChangeReset;
            State.StateRequestValid += State_RequestValid;
            State.StateRequestInvalid += State_RequestInvalid;
            Log.Add("State Manager Initialized");
        }

        /// <summary>
        /// The statistics; those with an EEPROM slot (the last argument) are kept on the master
        /// drive across connections.
        /// </summary>
        public virtual void SetupStatistics()
        {
            Statistics = new StatisticsManager();
            // Slots 0 to 7 hold the platform-wide statistics.
            Statistics.Add(new StatisticItem("CONDUR", "Connected Duration", StatisticType.Duration, "{0}", 0));
            Statistics.Add(new StatisticItem("CONCYC", "Connect Cycles", StatisticType.Sum, "{0:0}", 1));
            Statistics.Add(new StatisticItem("AMPDUR", "Enabled Duration", StatisticType.Duration, "{0}", 2));
            Statistics.Add(new StatisticItem("AMPCYC", "Enable Cycles", StatisticType.Sum, "{0:0}", 3));
            Statistics.Add(new StatisticItem("ESTDUR", "E-Stop Duration", StatisticType.Duration, "{0}", 4));
            Statistics.Add(new StatisticItem("ESTCYC", "E-Stop Cycles", StatisticType.Sum, "{0:0}", 5));
            Statistics.Add(new StatisticItem("TTLDSTM", "Total Distance (m)", StatisticType.Sum, "{0:0.00}", 6));
            Statistics.Add(new StatisticItem("MAXTMP", "Max Drive Temperature", StatisticType.Max, "{0:0.0}", 7));
            // Per-servo slots start at 8 and take three each in the order of Servo.Items. With
            // four servos, the fourth (ROTATION) gets 17, 18 and 19, and slots run to 19. A
            // variant with more servos uses more slots.
            int id = 8;
            foreach (BellarexServoItem servo in Servo.Items)
            {
                string letter = GUtil.GetAxisLetter(servo.Index);
                Statistics.Add(new StatisticItem("TTLDSTM" + letter, servo.Name + " Distance (m)", StatisticType.Sum, "{0:0.00}", id++));
                Statistics.Add(new StatisticItem("HGHVEL" + letter, servo.Name + " Highest Velocity", StatisticType.Max, "{0:0.00}", id++));
                Statistics.Add(new StatisticItem("HCRERR" + letter, servo.Name + " Highest Error", StatisticType.Max, "{0:0.00}", id++));
            }
            // The session statistics take no slot, so they are not kept on the drive.
            Statistics.Add(new StatisticItem("ACTDUR", "Session Duration", StatisticType.Duration));
            Statistics.Add(new StatisticItem("ACTDST", "Session Distance (m)", StatisticType.Sum, "{0:0.00}"));
            Statistics.Add(new StatisticItem("ACTTMP", "Session Max Temperature", StatisticType.Max, "{0:0.0}"));
            Statistics.Add(new StatisticItem("ACTRSP", "Session Respawns", StatisticType.Sum, "{0:0}"));
            Statistics.Add(new StatisticItem("ACTCRH", "Session Crashes", StatisticType.Sum, "{0:0}"));
            Statistics.Add(new StatisticItem("ACTSYN", "Session Syncs", StatisticType.Sum, "{0:0}"));
            Log.Add("Statistics Manager Initialized");
        }

        public virtual void SetupProfileAttributes()
        {
            Profile = new ProfileManager(enableHotkeys: true);
            Profile.ProfileItemChanged += ProfileItem_Changed;
            // Profile_Changed runs on both select and update. An update also raises
            // Profile_Updated.
            Profile.ProfileSelected += Profile_Changed;
            Profile.ProfileUpdated += Profile_Changed;
            Profile.ProfileUpdated += Profile_Updated;
            Profile.ProfileRemoved += Profile_Removed;
            Profile.ProfileAdded += Profile_Added;
            // The extra HotKeyItem type is registered before the attributes are generated from
            // Profile_01.
            Profile.AddExtraType(typeof(HotKeyItem));
            Profile.GenerateAttributes(typeof(ProfileCommon.Profile_01));
            Log.Add("Profile Manager Initialized");
        }

        /// <summary>
        /// The "Default" profile from the attributes and, with extraDefaults, the Low and High
        /// presets and the attract profile.
        /// </summary>
        public virtual void SetupProfileDefaults(bool extraDefaults)
        {
            Profile.GenerateDefaultProfile();
            if (!extraDefaults)
                return;
            // Each preset is a copy of DefaultProfile with only the maximum client acceleration
            // changed: 40 for Low, 100 for High, 30 for Attract. That is why
            // GenerateDefaultProfile must run first.
            foreach (var preset in new[] { Tuple.Create("Default - Low", 40.0), Tuple.Create("Default - High", 100.0), Tuple.Create("Default - Attract", 30.0) })
            {
                var item = new ProfileItem(preset.Item1, Profile.DefaultProfile, true);
                item.SetValue(ProfileCommon.Profile_01.ALLCLIENT_MAXCLIENTACCEL, preset.Item2);
                Profile.Add(item, false, false);
            }
        }

        /// <summary>
        /// The presets, then the saved profiles, checked against the attributes; the saved
        /// selection is selected again.
        /// </summary>
        public virtual void SetupProfile()
        {
            // The presets exist before LoadFromFile, so saved profiles are loaded alongside them
            // and checked by VerifyProfilesWithAttributes.
            SetupProfileDefaults(true);
            Profile.LoadFromFile(Name);
            Profile.VerifyProfilesWithAttributes();
            Profile.AddDefaultProfilesForHotKey();
            Profile.RegisterHotKeys(Name);
            Profile.SelectByKey(Profile.SelectedProfileKey);
            Log.Add("Profiles Loaded");
        }

        public virtual void SetupPreferredProfile()
        {
            // Runs after SetupProfile. The module events are hooked before LoadPreferredProfiles
            // runs.
            PreferredProfile = new PreferredProfileManager(this);
            ModuleManager.ModuleChanged += PreferredProfile.Module_Changed;
            ModuleManager.ModuleVariantChanged += PreferredProfile.Module_Variant_Changed;
            LoadPreferredProfiles();
            Log.Add("Preferred Profile Manager Initialized");
        }
    }
}
