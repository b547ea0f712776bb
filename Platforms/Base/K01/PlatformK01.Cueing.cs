using System;
using System.Diagnostics;
using System.Linq;
using PlatformCommon;
using PlatformCommon.Interface;
using PlatformCommon.Profile;

namespace Platforms.Base.K01
{
    /// <summary>
    /// Cueing: the selected module's telemetry into a pose (pitch, roll, heave from the car's
    /// attitude, its accelerations through the EQ curves, its vertical position and rate, its
    /// suspension and the effects), the pose through the inverse kinematics into strut positions,
    /// those to the drives (PollServo), and the drives' positions back into a pose (PollGeometry).
    /// Angles in degrees, heave in inches, telemetry as TelemetryInfo gives it (rad, g, m, m/s).
    /// </summary>
    public abstract partial class PlatformK01 : IPlatform
    {
        const double METER_TO_INCH = 39.37;

        readonly Stopwatch cueWatch = new Stopwatch();
        readonly Stopwatch geometryWatch = Stopwatch.StartNew();
        readonly Stopwatch shiftWatch = new Stopwatch();
        readonly Random roadNoise = new Random();
        double rampRate, rampGain = 1;
        double pitchAngle, rollAngle, pitchSurge, rollSway, heaveVertical, heavePosition, heaveRate, yawUnwrapped, yaw;
        double positionReference, suspensionReference, enginePhase, effectPhase;
        int relayMode;

        #region Cueing

        /// <summary>
        /// One cueing step. Paused or stopped, it only keeps the telemetry (and grants a requested
        /// pause); running, it sets Cueing.Info, Cueing.StrutPosition and the clip flags.
        /// </summary>
        void PollCueing()
        {
            if (Cueing.RequestPause)
                Cueing.IsPaused = true;
            if (ModuleManager.Telemetry?.Info == null)
                return;
            PollTelemetry();
            VerifyAttract();

            TelemetryInfo t = TelemetryInfo;
            TelemetryInfo last = TelemetryInfoLast ?? t;
            TelemetryInfoLast = t;
            Cueing.IsOnTrack = t.IsOnTrack;
            if (t.IsOnTrack)
                Cueing.WasOnTrackOnce = true;

            double dt = Math.Min(0.1, cueWatch.Elapsed.TotalSeconds);
            cueWatch.Restart();
            if (!Cueing.IsRunning || Cueing.IsPaused)
                return;

            // A respawn (a jump in position or attitude) or a crash (a jump in acceleration)
            // counts for the session and ramps the cues in again.
            double positionDelta = Math.Sqrt(Sq(t.PositionX - last.PositionX) + Sq(t.PositionY - last.PositionY) + Sq(t.PositionZ - last.PositionZ));
            double orientationDelta = new[] { t.Pitch - last.Pitch, t.Roll - last.Roll, Wrap(t.Yaw - last.Yaw) }.Max(Math.Abs);
            double accelDelta = Math.Abs(t.Longitudinal - last.Longitudinal) + Math.Abs(t.Lateral - last.Lateral) + Math.Abs(t.Vertical - last.Vertical);
            HighestPositionDelta = Math.Max(HighestPositionDelta, positionDelta);
            HighestOrientationDelta = Math.Max(HighestOrientationDelta, orientationDelta);
            HighestAccelDelta = Math.Max(HighestAccelDelta, accelDelta);
            if (mOrientationThreshEnabled && (positionDelta > mPositionThresh || orientationDelta > mOrientationThresh))
            {
                UpdateActiveStatisticsRespawnEvent();
                RestartRamp(mRespawnRampTime);
                positionReference = t.PositionZ;
            }
            else if (mAccelThreshEnabled && accelDelta > mAccelThresh)
            {
                UpdateActiveStatisticsCrashEvent();
                RestartRamp(mAccelRampTime);
            }
            rampGain = Math.Min(1, rampGain + dt * rampRate);

            double accelFade = mFadeAccelVelocity > 0 ? Math.Min(1, Math.Abs(t.Speed) / mFadeAccelVelocity) : 1;
            double suspensionFade = mFadeSuspensionVelocity > 0 ? Math.Min(1, Math.Abs(t.Speed) / mFadeSuspensionVelocity) : 1;

            // The car's attitude and its rates.
            double pitchTarget = Clamp(Deg(t.Pitch) * mPitchAngleScale, mPitchAngleLimit) + Deg(t.SpinX) * mPitchRateScale;
            double rollTarget = Clamp(Deg(t.Roll) * mRollAngleScale, mRollAngleLimit) + Deg(t.SpinZ) * mRollRateScale;
            pitchAngle = RateLimit(pitchAngle, pitchTarget * Ramp(eCategory.Angle, eGeometry.Pitch), mPitchAngleRateLimiter, dt);
            rollAngle = RateLimit(rollAngle, rollTarget * Ramp(eCategory.Angle, eGeometry.Roll), mRollAngleRateLimiter, dt);

            // Surge and sway as tilt through their EQ curves; braking gets the decel boost and
            // its own rate limit.
            double surge = mPitchLongitudinalEQEnabled ? TiltDegrees(EQ(t.Longitudinal * accelFade, mPitchLongitudinalLinear, mPitchLongitudinalLinearCutoff)) * mPitchLongitudinalScale + mPitchLongitudinalBias : 0;
            if (surge < 0)
                surge *= 1 + mPitchLongitudinalDecelBoost;
            pitchingUp = surge > pitchSurge;
            pitchingDown = surge < pitchSurge;
            pitchSurge = RateLimit(pitchSurge, surge * Ramp(eCategory.GForce, eGeometry.Pitch), pitchingUp ? mPitchLongitudinalAccelRateLimiter : mPitchLongitudinalDecelRateLimiter, dt);
            double sway = mRollLateralEQEnabled ? TiltDegrees(EQ(t.Lateral * accelFade, mRollLateralLinear, mRollLateralLinearCutoff)) * mRollLateralScale : 0;
            rollingLeft = sway < rollSway;
            rollingRight = sway > rollSway;
            rollSway = RateLimit(rollSway, sway * Ramp(eCategory.GForce, eGeometry.Roll), mRollLateralRateLimiter, dt);

            // Vertical acceleration through its EQ curve; a fall gets the fall boost.
            double vertical = mHeaveVerticalEQEnabled ? EQ(t.Vertical * accelFade, mHeaveVerticalLinear, mHeaveVerticalLinearCutoff) * mHeaveVerticalScale + mHeaveVerticalBias : 0;
            if (vertical < 0)
                vertical *= 1 + mHeaveVerticalFallBoost;
            heaveVertical = RateLimit(heaveVertical, vertical * Ramp(eCategory.GForce, eGeometry.Heave), mHeaveVerticalRateLimiter, dt);

            // The vertical position from where cueing began (its reference washes out slowly), and
            // the vertical rate, washed out.
            double washout = mHeaveVerticalRateWashout > 0 ? Math.Min(1, dt / mHeaveVerticalRateWashout) : 0;
            positionReference += (t.PositionZ - positionReference) * washout * 0.1;
            heavePosition = RateLimit(heavePosition, (t.PositionZ - positionReference) * METER_TO_INCH * mHeaveVerticalPositionScale * Ramp(eCategory.Altitude, eGeometry.Heave), mHeaveVerticalPositionRateLimiter, dt);
            heaveRate = (heaveRate + (t.VelocityZ - last.VelocityZ) * METER_TO_INCH * mHeaveVerticalRateScale) * (1 - washout);

            // The suspension: pitch and roll from the deflection differences, heave from their
            // mean about a washed-out reference.
            double front = (t.SuspensionFL + t.SuspensionFR) / 2, rear = (t.SuspensionRL + t.SuspensionRR) / 2;
            double left = (t.SuspensionFL + t.SuspensionRL) / 2, right = (t.SuspensionFR + t.SuspensionRR) / 2;
            double mean = (front + rear) / 2;
            suspensionReference += (mean - suspensionReference) * washout;
            double pitchSuspension = mSuspensionAngleEnabled ? (rear - front) * mSuspensionPitchAngleScale * suspensionFade * Ramp(eCategory.Suspension, eGeometry.Pitch) : 0;
            double rollSuspension = mSuspensionAngleEnabled ? (left - right) * mSuspensionRollAngleScale * suspensionFade * Ramp(eCategory.Suspension, eGeometry.Roll) : 0;
            double heaveSuspension = mSuspensionHeaveEnabled ? (suspensionReference - mean) * METER_TO_INCH * mSuspensionVerticalScale * suspensionFade * Ramp(eCategory.Suspension, eGeometry.Heave) : 0;

            // Effects: engine and road in heave, the shift kick and ABS in pitch, the slip in roll.
            effectPhase += 2 * Math.PI * dt;
            double rpm = Math.Max(mEngineInMin, Math.Min(mEngineInMax, t.RPM));
            enginePhase += 2 * Math.PI * Filter.Map(rpm, mEngineInMin, mEngineInMax, mEngineOutMin, mEngineOutMax) * dt;
            double engine = t.RPM > 0 && mEngineInMax > mEngineInMin ? Math.Sin(enginePhase) * mEngineMagnitude : 0;
            double road = mRoadInSpeedMax > mRoadInSpeedMin ? (roadNoise.NextDouble() * 2 - 1) * mRoadMagnitude * Math.Max(0, Math.Min(1, (Math.Abs(t.Speed) - mRoadInSpeedMin) / (mRoadInSpeedMax - mRoadInSpeedMin))) : 0;
            if (t.Gear != last.Gear && last.Gear != 0)
                shiftWatch.Restart();
            double shiftTime = shiftWatch.Elapsed.TotalSeconds;
            double shift = shiftWatch.IsRunning && shiftTime < mShiftFadeTime ? Math.Sin(2 * Math.PI * mShiftFrequency * shiftTime) * mShiftMagnitude * (1 - shiftTime / mShiftFadeTime) : 0;
            double slip = Math.Abs(Deg(t.SlipAngle)) > mSlipRollStart ? Math.Sin(effectPhase * mSlipRollFrequency) * mSlipRollMagnitude : 0;
            double abs = t.ABS > 0 ? Math.Sin(effectPhase * mABSPitchFrequency) * mABSPitchMagnitude * Math.Min(1, t.ABS) : 0;

            // The yaw, unwrapped so a turn past half a circle goes on, kept to its limit.
            yawUnwrapped += Wrap(t.Yaw - last.Yaw);
            double yawTarget = Clamp(Deg(yawUnwrapped) * mYawAngleScale + Deg(t.SpinY) * mYawRateScale, mYawLimit);
            yaw = RateLimit(yaw, yawTarget * Ramp(eCategory.Angle, eGeometry.Yaw), mYawAngleRateLimiter, dt);

            double pitch = pitchAngle + pitchSurge + pitchSuspension + shift + abs;
            double roll = rollAngle + rollSway + rollSuspension + slip;
            double heave = heaveVertical + heavePosition + heaveRate * Ramp(eCategory.Altitude, eGeometry.Heave) + heaveSuspension + engine + road;
            // The centre of rotation above the seat lifts the seat as it tilts.
            heave += mPitchCOR * (1 - Math.Cos(pitch * Math.PI / 180)) + mRollCOR * (1 - Math.Cos(roll * Math.PI / 180));
            if (mThermalProtection && Fault.IsFault(FaultsK01.Thermal))
            {
                pitch *= 0.5;
                roll *= 0.5;
                heave *= 0.5;
            }

            mPitchVelocity = (pitch - lastPitch) / Math.Max(dt, 1e-3);
            mRollVelocity = (roll - lastRoll) / Math.Max(dt, 1e-3);
            mHeaveVelocity = (heave - lastHeave) / Math.Max(dt, 1e-3);
            mYawVelocity = (yaw - lastRotation) / Math.Max(dt, 1e-3);
            heavingUp = heave > lastHeave;
            heavingDown = heave < lastHeave;
            lastPitch = pitch;
            lastRoll = roll;
            lastHeave = heave;
            lastRotation = yaw;

            var pose = new GeometryInfo
            {
                PitchDegrees = HasAxis(ProfileGeometry.HasPitch) ? pitch + mPitchOffset : 0,
                RollDegrees = HasAxis(ProfileGeometry.HasRoll) ? roll + mRollOffset : 0,
                YawDegrees = HasAxis(ProfileGeometry.HasYaw) ? yaw : 0,
                HeaveInches = (HasAxis(ProfileGeometry.HasHeave) ? heave + mHeaveOffset : 0) + Cueing.HeaveOffset
            };
            Geometry.InverseKinematic(pose, true, true, true);
            Cueing.Info = Geometry.Info;
            Cueing.StrutPosition = Geometry.StrutPosition;
            Cueing.IsPitchLimited = Geometry.IsPitchLimited;
            Cueing.IsRollLimited = Geometry.IsRollLimited;
            Cueing.IsHeaveLimited = Geometry.IsHeaveLimited || Geometry.IsStrutLimited;
        }

        /// <summary>An axis the model has; a model whose configuration names no axes (only seat geometries) has them all.</summary>
        bool HasAxis(ProfileGeometry axis)
        {
            ProfileGeometry axes = Configuration.HasGeometry & (ProfileGeometry.HasPitch | ProfileGeometry.HasRoll | ProfileGeometry.HasYaw | ProfileGeometry.HasHeave);
            return axes == ProfileGeometry.None || axes.HasFlag(axis);
        }

        /// <summary>
        /// The ramp's gain for a cue of a category on an axis: only what the ramp settings name
        /// (both its category and its axis) comes in with the ramp; the rest at once.
        /// </summary>
        double Ramp(eCategory category, eGeometry axis)
        {
            bool ramped = (rampCategory.HasFlag(eCategory.All) || rampCategory.HasFlag(category)) && (rampGeometry.HasFlag(eGeometry.All) || rampGeometry.HasFlag(axis));
            return ramped ? rampGain : 1;
        }

        /// <summary>The cues drop to RampStartPercent and come back over seconds.</summary>
        void RestartRamp(double seconds)
        {
            rampGain = Settings.GetDouble(SettingsK01.RampStartPercent) / 100.0;
            rampRate = seconds > 0 ? (1 - rampGain) / seconds : double.MaxValue;
        }

        /// <summary>
        /// The EQ curve of an acceleration (g): linear (gain) up to the cutoff, then flattening,
        /// so a spike costs less travel than a sustained pull.
        /// </summary>
        static double EQ(double x, double linear, double cutoff)
        {
            double a = Math.Abs(x) * linear;
            if (cutoff > 0 && a > cutoff)
                a = cutoff + cutoff * Math.Log(a / cutoff);
            return Math.Sign(x) * a;
        }

        /// <summary>The tilt (degrees) whose share of gravity gives this acceleration (g).</summary>
        static double TiltDegrees(double g)
        {
            return Deg(Math.Asin(Math.Max(-1, Math.Min(1, g))));
        }

        /// <summary>Moves from value toward target by at most rate per second (no limit when 0 or less).</summary>
        static double RateLimit(double value, double target, double rate, double dt)
        {
            return rate <= 0 ? target : value + Math.Max(-rate * dt, Math.Min(rate * dt, target - value));
        }

        static double Clamp(double value, double limit)
        {
            return Math.Max(-limit, Math.Min(limit, value));
        }

        static double Deg(double radians)
        {
            return radians * 180 / Math.PI;
        }

        static double Sq(double x)
        {
            return x * x;
        }

        /// <summary>An angle difference into -pi..pi.</summary>
        static double Wrap(double radians)
        {
            return radians - 2 * Math.PI * Math.Round(radians / (2 * Math.PI));
        }

        /// <summary>
        /// A fresh session: the cues start from the centre pose and ramp in, the session
        /// statistics and the motion timeout start.
        /// </summary>
        void StartCueing()
        {
            lock (Cueing.InfoLock)
            {
                pitchAngle = rollAngle = pitchSurge = rollSway = heaveVertical = heavePosition = heaveRate = yaw = 0;
                lastPitch = lastRoll = lastHeave = lastRotation = 0;
                TelemetryInfoLast = null;
                yawUnwrapped = ModuleManager.Telemetry?.Info?.Yaw ?? 0;
                positionReference = ModuleManager.Telemetry?.Info?.PositionZ ?? 0;
                suspensionReference = 0;
                rampGain = 0;
                rampRate = mRespawnRampTime > 0 ? 1 / mRespawnRampTime : double.MaxValue;
                Geometry.InverseKinematic(new GeometryInfo { HeaveInches = Cueing.HeaveOffset }, true, true, true);
                Cueing.Info = Geometry.Info;
                Cueing.StrutPosition = Geometry.StrutPosition;
                Cueing.WasOnTrackOnce = false;
                Cueing.ContourSyncEvents = 0;
                Cueing.ContourSlowEvents = 0;
                Cueing.IsRunning = true;
            }
            StartActiveStatistics();
            ResumeCueing();
        }

        void ResumeCueing()
        {
            Cueing.RequestPause = false;
            Cueing.IsPaused = false;
            cueWatch.Restart();
            Parameter.MotionTimeoutRunning = true;
        }

        /// <summary>Asks for a pause; the next cueing step grants it (IsPaused).</summary>
        void PauseCueing()
        {
            Cueing.RequestPause = true;
        }

        /// <summary>Ends the session (its statistics are logged) when one runs.</summary>
        void StopCueing()
        {
            bool wasRunning = Cueing.IsRunning;
            Cueing.IsRunning = false;
            Cueing.RequestPause = false;
            Cueing.IsPaused = false;
            if (wasRunning)
                StopAndDisplayActiveStatistics();
        }

        /// <summary>
        /// The cueing parameters from the profile in use (the attract profile while VerifyAttract
        /// has it selected). What the profile does not hold keeps the values given here. While
        /// active, the drives get the profile's speeds at once.
        /// </summary>
        void UpdateCueingProfile()
        {
            mPitchAngleScale = Profile.GetValue(ProfileCommon.Profile_01.CUEING_PITCH_ACCELSCALE);
            mRollAngleScale = Profile.GetValue(ProfileCommon.Profile_01.CUEING_ROLL_ACCELSCALE);
            mYawAngleScale = 1.0;
            mPitchRateScale = 0.1 * Profile.GetValue(ProfileCommon.Profile_01.CUEING_PITCHTILT_ACCELSCALE);
            mRollRateScale = 0.1 * Profile.GetValue(ProfileCommon.Profile_01.CUEING_ROLLTILT_ACCELSCALE);
            mPitchAngleRateLimiter = Profile.GetValue(ProfileCommon.Profile_01.MaxDeltaPitch);
            mRollAngleRateLimiter = Profile.GetValue(ProfileCommon.Profile_01.MaxDeltaRoll);
            mYawAngleRateLimiter = Profile.GetValue(ProfileCommon.Profile_01.RotationActiveVelocity);

            mLinearSpeed = Profile.GetValue(ProfileCommon.Profile_01.MotionActiveVelocity);
            mLinearAccel = Profile.GetValue(ProfileCommon.Profile_01.MotionActiveAcceleration);
            mRotationSpeed = Profile.GetValue(ProfileCommon.Profile_01.RotationActiveVelocity);
            mRotationAccel = Profile.GetValue(ProfileCommon.Profile_01.RotationActiveAcceleration);
            mFadeAccelVelocity = 1.0;
            mFadeSuspensionVelocity = 2.0;

            // Surge and sway tilt: the scale is the share of the full tilt an acceleration asks
            // for (0.5 g is 30 degrees of full tilt).
            mPitchLongitudinalEQEnabled = true;
            mPitchLongitudinalScale = Profile.GetValue(ProfileCommon.Profile_01.CUEING_X_ACCELSCALE) * Profile.GetValue(ProfileCommon.Profile_01.ScalePitch);
            mPitchLongitudinalLinear = 1.0;
            mPitchLongitudinalLinearCutoff = 0.8;
            mPitchLongitudinalBias = 0;
            mPitchLongitudinalDecelBoost = 0.25;
            mPitchLongitudinalAccelRateLimiter = Profile.GetValue(ProfileCommon.Profile_01.PitchDefaultVelocity);
            mPitchLongitudinalDecelRateLimiter = Profile.GetValue(ProfileCommon.Profile_01.PitchDefaultVelocity) * 2;
            mRollLateralEQEnabled = true;
            mRollLateralScale = Profile.GetValue(ProfileCommon.Profile_01.CUEING_Y_ACCELSCALE) * Profile.GetValue(ProfileCommon.Profile_01.ScaleRoll);
            mRollLateralLinear = 1.0;
            mRollLateralLinearCutoff = 0.8;
            mRollLateralRateLimiter = Profile.GetValue(ProfileCommon.Profile_01.RollDefaultVelocity);

            // Heave: inches per g, per inch of the car's vertical travel and per inch/s of its rate.
            mHeaveVerticalEQEnabled = true;
            mHeaveVerticalScale = Profile.GetValue(ProfileCommon.Profile_01.CUEING_Z_ACCELSCALE) * Profile.GetValue(ProfileCommon.Profile_01.HeaveLimit);
            mHeaveVerticalLinear = 1.0;
            mHeaveVerticalLinearCutoff = 1.0;
            mHeaveVerticalBias = 0;
            mHeaveVerticalFallBoost = 0.25;
            mHeaveVerticalRateLimiter = Profile.GetValue(ProfileCommon.Profile_01.VertDefaultVelocity);
            mHeaveVerticalPositionScale = Profile.GetValue(ProfileCommon.Profile_01.CUEING_HEAVE_ACCELSCALE) * Profile.GetValue(ProfileCommon.Profile_01.ScaleHeave);
            mHeaveVerticalPositionRateLimiter = Profile.GetValue(ProfileCommon.Profile_01.VertDefaultVelocity);
            mHeaveVerticalRateScale = 0.05 * Profile.GetValue(ProfileCommon.Profile_01.CUEING_Z_ACCELSCALE);
            mHeaveVerticalRateWashout = Profile.GetValue(ProfileCommon.Profile_01.HeaveFilter);

            // Suspension: degrees per metre of deflection difference, inches per inch of travel.
            mSuspensionAngleEnabled = true;
            mSuspensionHeaveEnabled = true;
            mSuspensionPitchAngleScale = 20 * Profile.GetValue(ProfileCommon.Profile_01.CUEING_BUMP_ACCELSCALE);
            mSuspensionRollAngleScale = 20 * Profile.GetValue(ProfileCommon.Profile_01.CUEING_BUMP_ACCELSCALE);
            mSuspensionVerticalScale = 0.5 * Profile.GetValue(ProfileCommon.Profile_01.CUEING_BUMP_ACCELSCALE);

            // Effects, scaled by the vibration scale: inches of heave, degrees of pitch and roll.
            double vibration = Profile.GetValue(ProfileCommon.Profile_01.CUEING_VIBRATION_ACCELSCALE);
            mEngineInMin = 800;
            mEngineInMax = 8000;
            mEngineOutMin = 10;
            mEngineOutMax = 40;
            mEngineMagnitude = 0.01 * vibration;
            mRoadInSpeedMin = 2;
            mRoadInSpeedMax = 50;
            mRoadMagnitude = 0.02 * vibration;
            mShiftFrequency = 8;
            mShiftFadeTime = 0.25;
            mShiftMagnitude = 0.5 * vibration;
            mSlipRollFrequency = 12;
            mSlipRollStart = 10;
            mSlipRollMagnitude = 0.3 * vibration;
            mABSPitchFrequency = 15;
            mABSPitchMagnitude = 0.3 * vibration;

            mPitchCOR = 0;
            mRollCOR = 0;
            mPitchOffset = 0;
            mRollOffset = 0;
            mHeaveOffset = 0;
            mYawLimit = Configuration.HasGeometry.HasFlag(ProfileGeometry.NoLimits) ? double.MaxValue : 180;

            if (State != null && State.IsState(StateType.Active) && Cueing.IsRunning)
            {
                Servo.SetAllLinearPosProfileActiveConfiguration(mLinearSpeed * 1.5, mLinearAccel);
                Servo.SetAllRotationPosProfileActiveConfiguration(mRotationSpeed * 1.5, mRotationAccel);
                Bellarex.WritePosProfile(BellarexDeviceMask.All);
            }
        }

        /// <summary>The cueing settings: the respawn and crash detection and ramps, what the ramps act on, thermal protection.</summary>
        void UpdateCueingSettings()
        {
            mRespawnRampTime = Settings.GetDouble(SettingsK01.TimeoutRampMode);
            mAccelRampTime = Settings.GetDouble(SettingsK01.TimeoutAccelRamp);
            mOrientationThreshEnabled = true;
            mPositionThresh = 20;
            mOrientationThresh = 1.0;
            mAccelThreshEnabled = true;
            mAccelThresh = 8;
            mThermalProtection = Settings.GetBool(SettingsK01.ThermalProtection);
            mYawRateScale = Settings.GetInt(SettingsK01.YawRateConstant) * 0.01;

            rampGeometry = (Settings.GetBool(SettingsK01.RampPitch) ? eGeometry.Pitch : 0) | (Settings.GetBool(SettingsK01.RampRoll) ? eGeometry.Roll : 0)
                | (Settings.GetBool(SettingsK01.RampHeave) ? eGeometry.Heave : 0) | (Settings.GetBool(SettingsK01.RampYaw) ? eGeometry.Yaw : 0);
            rampCategory = (Settings.GetBool(SettingsK01.RampGForce) ? eCategory.GForce : 0) | (Settings.GetBool(SettingsK01.RampAngle) ? eCategory.Angle : 0)
                | (Settings.GetBool(SettingsK01.RampSuspension) ? eCategory.Suspension : 0) | (Settings.GetBool(SettingsK01.RampAltitude) ? eCategory.Altitude : 0);
        }

        /// <summary>The tunings the settings name; enabled drives get them at once.</summary>
        void UpdateServoTuning()
        {
            Servo.SelectTuning(Settings.GetString(SettingsK01.LinearServoTuningKey), Settings.GetString(SettingsK01.RotationServoTuningKey));
            if (IsConnected && State.Enabled)
            {
                Bellarex.WriteTuning(Servo.LinearTuning, BellarexDeviceMask.Linear);
                Bellarex.WriteTuning(Servo.RotationTuning, BellarexDeviceMask.Rotation);
            }
        }

        /// <summary>The relay of the pose (GeometryOutput*): mode 0 relays the commanded pose, mode 1 the drives' pose.</summary>
        void UpdateGeometryRelay()
        {
            GeometryRelay?.Close();
            GeometryRelay = null;
            relayMode = Settings.GetInt(SettingsK01.GeometryOutputMode);
            if (Settings.GetBool(SettingsK01.GeometryOutputEnabled))
                GeometryRelay = new GeometryRelayManager(Settings.GetString(SettingsK01.GeometryOutputAddress), Settings.GetInt(SettingsK01.GeometryOutputPort), Settings.GetInt(SettingsK01.GeometryOutputType));
        }

        /// <summary>The voice of the spoken prompts.</summary>
        void UpdateAudio()
        {
            string voice = Settings.GetString(SettingsK01.NotificationVoice);
            try
            {
                if (!string.IsNullOrEmpty(voice) && voice != "Default")
                    AudioManager.synth.SelectVoice(voice);
            }
            catch (ArgumentException)
            {
                Log.Add("AUDIO: No Voice " + voice, LogType.Warning);
            }
        }

        #endregion

        #region Servo and Geometry

        /// <summary>While active, the struts and the rotation take the cueing's pose as their targets (LogicCOMMANDMOTION writes them).</summary>
        void PollServo()
        {
            if (!IsConnected || !Cueing.IsRunning || Cueing.IsPaused || !State.IsState(StateType.Active))
                return;
            double[] struts;
            GeometryInfo pose;
            lock (Cueing.InfoLock)
            {
                struts = Cueing.StrutPosition;
                pose = Cueing.Info;
            }
            for (int i = 0; i < struts.Length; i++)
                Servo.GetTypeByIndex(i, BellarexServoType.Linear, Configuration.ReverseServoOrder).SetLinearPosInches(struts[i], 0);
            foreach (BellarexServoItem rotation in Servo.GetByType(BellarexServoType.Rotation))
                rotation.SetRotationPosDegrees(pose.YawDegrees);
        }

        /// <summary>
        /// Every geometry period: the struts' reported and commanded positions, the pose they give
        /// (forward kinematics, the rotation's angle as yaw) and the relay of the pose.
        /// </summary>
        void PollGeometry()
        {
            if (!IsConnected || geometryWatch.Elapsed.TotalMilliseconds < Configuration.Period_ms)
                return;
            geometryWatch.Restart();
            int count = Math.Min(Cueing.StrutGeometryEncoder.Length, Servo.GetCountByType(BellarexServoType.Linear));
            for (int i = 0; i < count; i++)
            {
                BellarexServoItem strut = Servo.GetTypeByIndex(i, BellarexServoType.Linear, Configuration.ReverseServoOrder);
                Cueing.StrutGeometryEncoder[i] = strut.Position;
                Cueing.StrutGeometryReference[i] = strut.TargetCounts / strut.CountsPerUnit;
            }
            if (count > 0)
                GeometryForward.ForwardKinematic(Cueing.StrutGeometryEncoder);
            BellarexServoItem rotationServo = Servo.GetByType(BellarexServoType.Rotation).FirstOrDefault();
            if (rotationServo != null)
                GeometryForward.Info.YawDegrees = rotationServo.Position;
            try
            {
                GeometryRelay?.Send(relayMode == 0 ? Cueing.Info : GeometryForward.Info);
            }
            catch (System.Net.Sockets.SocketException)
            {
                // Nothing listens at the relay's address (the last datagram was refused): the pose
                // goes out again next period.
            }
        }

        #endregion
    }
}
