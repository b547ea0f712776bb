/*
 * Reads live car state from the Supermodel emulator's process memory and turns it into
 * TelemetryInfo values. StartUp looks for the process, and Poll, called repeatedly, runs PollData
 * at most every 10 ms and then rebuilds info from newInfo. PollData first locks onto a memory
 * region that holds the game data. It then chooses Daytona USA 2 or Sega Rally 2 by the main
 * window title and reads that game's fields at fixed offsets from the locked base. The
 * frame-to-frame state in sessionTimeLast, sessionWatch and lastSpd is shared by both game
 * branches, and every path that completes reports a status string to Options when one is attached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Media.Media3D;
using PlatformCommon;
using PlatformCommon.Interface;
using PlatformCommon.ProcessMemory;
using PlatformCommon.ProcessMemory.Native;

namespace Supermodel
{
  public class Telemetry
  {
    /// <summary>
    /// Set by Module.GetObject and null until then, which is why each UpdateData call checks it
    /// first.
    /// </summary>
    public Options Options;

    private IModule _module = null;

    /// <summary>
    /// Set to true only when StartUp's process search does not throw; ShutDown clears it.
    /// </summary>
    private bool isInitialized = false;

    private bool patched = false;

    /// <summary>
    /// Once true, PollData stops searching memory and reads game fields relative to resultData. It
    /// is cleared whenever the process is lost or StartUp runs, so the region is found again.
    /// </summary>
    private bool pointerLocked = false;

    private long dataPointer;

    private long physPointer;

    private long resultTime;

    private long resultPhys;

    /// <summary>
    /// Base address for every game read: 64 bytes past the start of the located region.
    /// </summary>
    private long resultData;

    /// <summary>
    /// Holds the value reached by following the region's first long through two reads; only a
    /// positive value locks the pointer.
    /// </summary>
    private long resultGFX;

    private long resultWheel;

    private Stopwatch watch = null;

    /// <summary>
    /// info is the snapshot handed to readers, while newInfo is written field by field inside
    /// PollData.
    /// </summary>
    private TelemetryInfo info;

    private TelemetryInfo newInfo;

    /// <summary>
    /// Previous velocity, used to difference acceleration between polls in either game branch.
    /// </summary>
    private Vector3D lastSpd;

    /// <summary>
    /// Previous Sega Rally 2 orientation, used to derive angular rates.
    /// </summary>
    private Vector3D lastEuler;

    private RTCarInfo carInfo;

    /// <summary>
    /// Last game time seen, used both for the time step and for detecting a frozen clock.
    /// </summary>
    private double sessionTimeLast = 0.0;

    private double watchTimeLast = 0.0;

    /// <summary>
    /// Limits process search retries to one per second while the emulator is absent.
    /// </summary>
    private Stopwatch findWatch = Stopwatch.StartNew();

    private Stopwatch intervalWatch = Stopwatch.StartNew();

    private Stopwatch packetWatch = Stopwatch.StartNew();

    private Stopwatch resultWatch = Stopwatch.StartNew();

    /// <summary>
    /// Restarted whenever game time changes; once it passes one second with no change, the car is
    /// reported off track.
    /// </summary>
    private Stopwatch sessionWatch = Stopwatch.StartNew();

    /// <summary>
    /// Throttles Poll so that PollData runs at most once every 10 ms.
    /// </summary>
    private Stopwatch afterWatch = Stopwatch.StartNew();

    private List<TelemetryInfo> lastInfo = new List<TelemetryInfo>();

    private RumbleGenerator rumbleCrash = new RumbleGenerator();

    private RumbleGenerator rumbleSlide = new RumbleGenerator();

    private RumbleGenerator rumbleGrass = new RumbleGenerator();

    private string ptrSearch = string.Empty;

    /// <summary>
    /// About 57.2958; besides angle conversion it is used as a plain scale factor for Daytona time,
    /// velocity, spin and speed.
    /// </summary>
    private double degreesPerRadian = 180.0 / Math.PI;

    /// <summary>
    /// startCountdown keeps the value the countdown last rose to, so the time since that start can
    /// be derived while the game timer still reads zero.
    /// </summary>
    private int lastCountdown = 0;

    private int startCountdown = 0;

    public bool IsInitialized
    {
      get
      {
        return isInitialized;
      }
    }

    public TelemetryInfo Info
    {
      get
      {
        return info;
      }
    }

    public TelemetryInfo NewInfo
    {
      get
      {
        return newInfo;
      }
    }

    public Telemetry(IModule module, string key)
    {
      _module = module;
      info = new TelemetryInfo(key);
      newInfo = new TelemetryInfo(key);
      watch = new Stopwatch();
      watch.Start();
    }

    /// <summary>
    /// Clears the lock state so the next PollData searches memory again; isInitialized reports only
    /// that Find did not throw.
    /// </summary>
    public void StartUp()
    {
      try
      {
        patched = false;
        pointerLocked = false;
        ProcessMemory.Find(_module.ProcessName);
        isInitialized = true;
      }
      catch (Exception)
      {
        isInitialized = false;
      }
    }

    /// <summary>
    /// Only clears isInitialized; nothing else is released here.
    /// </summary>
    public void ShutDown()
    {
      try
      {
        isInitialized = false;
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Runs one sampling pass: it finds the process, locks the data base and fills newInfo for
    /// whichever game the window title names. Any exception resets newInfo, and the status is still
    /// reported.
    /// </summary>
    public void PollData()
    {
      string status = string.Empty;
      // While the emulator is missing, the search is retried at most once a second and the pointer
      // lock is dropped, so a restarted emulator is located again from scratch.
      if (!ProcessMemory.IsRunning)
      {
        status = $"{status}Process: Not Found{Environment.NewLine}";
        if (this.findWatch.Elapsed.TotalSeconds > 1.0)
        {
          ProcessMemory.Find(_module.ProcessName);
          this.findWatch.Restart();
        }

        patched = false;
        pointerLocked = false;
        newInfo.IsOnTrack = false;
        if (Options != null)
        {
          Options.UpdateData(status);
        }

        return;
      }

      status = $"{status}Process: Found{Environment.NewLine}";
      try
      {
        this.watchTimeLast = this.watch.Elapsed.TotalSeconds;
        status = $"{status}Pointer Locked: {pointerLocked.ToString()}{Environment.NewLine}";
        if (!this.pointerLocked)
        {
          // A result of -1 means no matching committed private read-write region exists yet; the
          // search simply repeats on the next poll.
          long region = ProcessMemory.FindFirstRegion(252645376L, 0L, AllocationProtectEnum.PAGE_READWRITE, TypeEnum.MEM_PRIVATE, StateEnum.MEM_COMMIT);
          if (region != -1)
          {
            this.resultData = region + 64;
            long gfxPointer = ProcessMemory.GetLong(ProcessMemory.GetLong(region));
            // A region whose pointer chain is not yet populated yields zero or less here, so
            // locking waits until a later poll.
            if (gfxPointer > 0)
            {
              resultGFX = gfxPointer;
              pointerLocked = true;
            }
          }
        }
        else
        {
          status += this.ptrSearch;
          if (this.resultData == 0)
          {
            if (Options != null)
            {
              Options.UpdateData(status);
            }

            return;
          }

          // Each title check is independent; a title that matches neither game leaves newInfo
          // untouched and only the status is reported.
          if (ProcessMemory.Process.MainWindowTitle.Contains("Daytona USA"))
          {
            long timerAddress = this.resultData + 1069068;
            int threshold = 0;
            // Racing requires one byte to equal 6 and another byte to be zero or less.
            bool isRacing = ProcessMemory.GetByte(timerAddress - 7) == 6 && !(ProcessMemory.GetByte(this.resultData + 5247460) > threshold);
            // The raw timer is divided by about 57.3; for example, a count of 5730 gives roughly
            // 100.0.
            double sessionTime = ProcessMemory.GetUInt(timerAddress) / degreesPerRadian;
            int countdown = ProcessMemory.GetInt(timerAddress - 4);
            // A rise in the countdown marks a new start. With startCountdown 1000 and countdown
            // 427, the fallback below gives 573 / 57.3 ≈ 10.0.
            if (countdown > lastCountdown)
            {
              startCountdown = countdown;
            }

            lastCountdown = countdown;
            if (sessionTime == 0.0 & isRacing)
            {
              sessionTime = (startCountdown - countdown) / degreesPerRadian;
            }

            bool isUpdating = true;
            // An unchanged clock counts as a pause only after one second, so short gaps between
            // game frames do not flicker IsOnTrack.
            if (sessionTime == sessionTimeLast)
            {
              if (sessionWatch.Elapsed.TotalSeconds > 1.0)
              {
                isUpdating = false;
              }
            }
            else
            {
              sessionWatch.Restart();
            }

            newInfo.IsOnTrack = isUpdating & isRacing;
            var elapsedTime = sessionTime - sessionTimeLast;
            this.sessionTimeLast = sessionTime;
            this.newInfo.PacketTime = (long)(sessionTime * 1000.0);
            // Outside a race the info is reset, but reading still continues below if time moved.
            if (!isRacing)
            {
              this.newInfo.Reset();
            }

            // With no time step there is nothing to divide by for acceleration, so the pass ends
            // here with the previous values kept.
            if (elapsedTime == 0.0)
            {
              if (Options != null)
              {
                Options.UpdateData(status);
              }

              return;
            }

            ProcessMath.Vector3f euler = default(ProcessMath.Vector3f);
            ProcessMath.Matrix3x3f rotationMatrix = ProcessMemory.Get<ProcessMath.Matrix3x3f>(this.resultData + 5247184);
            // Euler angles are extracted in zxy sequence; their components are then assigned to
            // roll, pitch and yaw with the signs shown.
            ProcessMath.matrix2Euler(rotationMatrix, ref euler, ProcessMath.RotSeq.zxy);
            newInfo.Roll = -euler.Y;
            newInfo.Pitch = -euler.Z;
            newInfo.Yaw = euler.X;
            ProcessMath.Vector3f position = ProcessMemory.Get<ProcessMath.Vector3f>(this.resultData + 5247132);
            // Game axes are mapped with Y and Z swapped: PositionY takes the game's Z and
            // PositionZ its Y. Velocity and spin follow the same swap.
            newInfo.PositionX = position.X;
            newInfo.PositionY = position.Z;
            newInfo.PositionZ = position.Y;
            double velocityScale = degreesPerRadian;
            Vector3D velocity = ProcessMemory.Get<ProcessMath.Vector3f>(this.resultData + 5247308).ToVector3D() * velocityScale;
            newInfo.VelocityX = velocity.X;
            newInfo.VelocityY = velocity.Z;
            newInfo.VelocityZ = velocity.Y;
            ProcessMath.Vector3f spin = ProcessMemory.Get<ProcessMath.Vector3f>(this.resultData + 5247316);
            double spinScale = degreesPerRadian;
            newInfo.SpinX = spin.X * spinScale;
            newInfo.SpinY = spin.Z * spinScale;
            newInfo.SpinZ = spin.Y * spinScale;
            // World acceleration is velocity change over the game-time step; for example, X going
            // from 10 to 12 in 0.5 gives 4. lastSpd is updated only after the subtraction.
            Vector3D acceleration = (velocity - this.lastSpd) / elapsedTime;
            this.lastSpd = velocity;
            Matrix3D matrix = rotationMatrix.ToMatrix3D();
            matrix.M14 = 1.0;
            matrix.M24 = 1.0;
            matrix.M34 = 1.0;
            matrix.M44 = 1.0;
            matrix.Invert();
            Vector3D localAcceleration = matrix.Transform(new Vector3D(acceleration.X, acceleration.Z, acceleration.Y));
            float sample1 = ProcessMemory.GetFloat(this.resultData + 5247480, false);
            float sample2 = ProcessMemory.GetFloat(this.resultData + 5247316, false);
            float gScale = 0.0025f;
            // These raw floats are multiplied by 0.0025 before MS2ToGee converts them below.
            float longAccel = ProcessMemory.GetFloat(this.resultData + 5247704, false) * gScale;
            float latAccel = ProcessMemory.GetFloat(this.resultData + 5247672, false) * gScale;
            float vertAccel = -ProcessMemory.GetFloat(this.resultData + 5247688, false) * gScale;
            // The absolute raw value is scaled so that 6000 maps to 100, then clamped to 0–100;
            // for example, -3000 gives 50.
            int slideLevel = (int)Math.Min(100.0, Math.Max(0.0, Math.Abs(ProcessMemory.GetInt16(this.resultData + 5247794) * (100.0 / 6000.0))));
            double slideRumble = 0.0;
            double slideGain = 50.0 * 0.001;
            // Above 2 the slide rumble starts once and keeps processing while it plays; dropping
            // to 2 or below stops it, so the next slide starts afresh.
            if (slideLevel > 2)
            {
              if (!rumbleSlide.IsPlaying)
              {
                rumbleSlide.StartHigh(0.0, 0.0);
              }

              slideRumble = rumbleSlide.Process(slideLevel) * slideGain;
            }
            else
            {
              rumbleSlide.Stop();
            }

            // Same 6000-to-100 scale without Abs, so negative raw values clamp to 0.
            int crashLevel = (int)Math.Min(100.0, Math.Max(0.0, ProcessMemory.GetInt16(this.resultData + 1073752) * (100.0 / 6000.0)));
            double crashRumble = 0.0;
            double crashGain = 500.0 * 0.001;
            if (crashLevel > 2)
            {
              if (!rumbleCrash.IsPlaying)
              {
                rumbleCrash.StartLow(100.0, 0.0);
              }

              crashRumble = rumbleCrash.Process(crashLevel) * crashGain;
            }
            else
            {
              rumbleCrash.Stop();
            }

            // Crash rumble is added to both the lateral and longitudinal channels; vertical gets
            // none.
            newInfo.Lateral = TelemetryUtilities.MS2ToGee(latAccel) + crashRumble;
            newInfo.Longitudinal = TelemetryUtilities.MS2ToGee(longAccel) + crashRumble;
            newInfo.Vertical = TelemetryUtilities.MS2ToGee(vertAccel);
            newInfo.RPM = ProcessMemory.GetFloat(this.resultData + 5247688, false) * 10f;
            newInfo.Gear = ProcessMemory.GetInt(this.resultData + 5247444) + 1;
            // The factor maps 255 to 1.0 for brake and throttle; the steering factor maps 32767 to
            // 1.0.
            newInfo.Brake = ProcessMemory.GetInt(this.resultData + 5247292) * 0.00392156862745098;
            newInfo.Throttle = ProcessMemory.GetInt(this.resultData + 5247360) * 0.00392156862745098;
            newInfo.Steering = ProcessMemory.GetInt(this.resultData + 5247296) * 3.051850947599719E-05;
            newInfo.Speed = ProcessMemory.GetFloat(this.resultData + 5247784, false) * degreesPerRadian;
            short suspensionRaw = ProcessMemory.GetInt16(this.resultData + 5247592);
            ushort wheelStateLeft = ProcessMemory.GetUInt16(this.resultData + 5247540);
            ushort wheelStateRight = ProcessMemory.GetUInt16(this.resultData + 5247542);
            // The raw value is scaled so that 16383 gives 1.0 inside the sine, and sin(π/2) = 1.0;
            // a raw value of 8192 gives about 0.707.
            double suspension = Math.Sin(suspensionRaw * 6.103888176768602E-05 * (Math.PI / 2.0));
            double gainLeft = 25.0 * 0.001;
            double gainRight = 25.0 * 0.001;
            double gainContact = 25.0 * 0.001;
            if (wheelStateLeft == 32772)
            {
              gainLeft = gainContact;
            }

            if (wheelStateRight == 32772)
            {
              gainRight = gainContact;
            }

            newInfo.SuspensionRL = suspension * gainLeft;
            newInfo.SuspensionRR = suspension * gainRight;
            // The front suspension channels carry the slide rumble rather than a suspension
            // reading.
            newInfo.SuspensionFL = slideRumble;
            newInfo.SuspensionFR = slideRumble;
          }

          if (ProcessMemory.Process.MainWindowTitle.Contains("Sega Rally 2"))
          {
            long frameCounterAddress = this.resultData + 1266768;
            byte raceState = ProcessMemory.GetByte(this.resultData + 2281348);
            // The car counts as racing only in race states 1 or 2.
            bool rallyRacing = raceState == 1 || raceState == 2;
            // The frame counter is divided by 60; for example, 3600 frames gives 60.0 seconds.
            double rallyTime = ProcessMemory.GetUInt(frameCounterAddress) / 60.0;
            bool rallyUpdating = true;
            // This uses the same stall test as the Daytona branch and shares sessionTimeLast and
            // sessionWatch with it.
            if (rallyTime == sessionTimeLast)
            {
              if (sessionWatch.Elapsed.TotalSeconds > 1.0)
              {
                rallyUpdating = false;
              }
            }
            else
            {
              sessionWatch.Restart();
            }

            newInfo.IsOnTrack = rallyUpdating & rallyRacing;
            double rallyDelta = rallyTime - sessionTimeLast;
            sessionTimeLast = rallyTime;
            newInfo.PacketTime = (long)(rallyTime * 1000.0);
            if (!rallyRacing)
            {
              newInfo.Reset();
            }

            if (rallyDelta == 0.0)
            {
              if (Options != null)
              {
                Options.UpdateData(status);
              }

              return;
            }

            Vector3D rallyEuler = ProcessMemory.Get<ProcessMath.Vector3f>(this.resultData + 7826324).ToVector3D();
            // Angular rate is the change in Euler angles, taken with ProcessMath.subtractRadian,
            // divided by the game-time step; the spin outputs negate it.
            Vector3D eulerRate = ProcessMath.subtractRadian(rallyEuler, lastEuler) / rallyDelta;
            this.lastEuler = rallyEuler;
            newInfo.Roll = rallyEuler.Z;
            newInfo.Pitch = rallyEuler.X;
            newInfo.Yaw = rallyEuler.Y;
            newInfo.SpinX = -eulerRate.X;
            newInfo.SpinY = -eulerRate.Z;
            newInfo.SpinZ = -eulerRate.Y;
            ProcessMath.Vector3f rallyPosition = ProcessMemory.Get<ProcessMath.Vector3f>(this.resultData + 7826300);
            newInfo.PositionX = rallyPosition.X;
            newInfo.PositionY = rallyPosition.Z;
            newInfo.PositionZ = rallyPosition.Y;
            Vector3D rallyVelocity = ProcessMemory.Get<ProcessMath.Vector3f>(this.resultData + 7826312).ToVector3D() * degreesPerRadian;
            newInfo.VelocityX = rallyVelocity.X;
            newInfo.VelocityY = rallyVelocity.Z;
            newInfo.VelocityZ = rallyVelocity.Y;
            Vector3D rallyAcceleration = (rallyVelocity - this.lastSpd) / rallyDelta;
            this.lastSpd = rallyVelocity;
            // World acceleration is rotated into the car frame using a matrix built from the
            // current Euler angles; lateral is negated when stored.
            Matrix3D rallyRotation = CalculateRotationMatrix(rallyEuler.X, rallyEuler.Y, rallyEuler.Z);
            Vector3D localRallyAcceleration = rallyRotation.Transform(rallyAcceleration);
            newInfo.Lateral = -TelemetryUtilities.MS2ToGee(localRallyAcceleration.X);
            newInfo.Longitudinal = TelemetryUtilities.MS2ToGee(localRallyAcceleration.Z);
            newInfo.Vertical = TelemetryUtilities.MS2ToGee(localRallyAcceleration.Y);
            newInfo.RPM = ProcessMemory.GetFloat(this.resultData + 2290532, false);
            newInfo.Gear = ProcessMemory.GetInt(this.resultData + 2290516) + 1;
            newInfo.Brake = ProcessMemory.GetFloat(this.resultData + 2245736, false);
            newInfo.Throttle = ProcessMemory.GetFloat(this.resultData + 2245732, false);
            // The raw steering value is scaled by 1/1.4, so 1.4 maps to 1.0.
            newInfo.Steering = ProcessMemory.GetFloat(this.resultData + 2245728, false) * 0.7142857142857143;
            newInfo.Speed = ProcessMemory.GetFloat(this.resultData + 2290600, false);
            double suspensionScale = 1.0;
            newInfo.SuspensionFL = ProcessMemory.GetFloat(this.resultData + 7826096, false) * suspensionScale;
            newInfo.SuspensionFR = ProcessMemory.GetFloat(this.resultData + 7826100, false) * suspensionScale;
            newInfo.SuspensionRL = ProcessMemory.GetFloat(this.resultData + 7826104, false) * suspensionScale;
            newInfo.SuspensionRR = ProcessMemory.GetFloat(this.resultData + 7826108, false) * suspensionScale;
            double wheelSpeedScale = 57.0;
            newInfo.WheelSpeedFL = ProcessMemory.GetFloat(this.resultData + 7826160, false) * wheelSpeedScale;
            newInfo.WheelSpeedFR = ProcessMemory.GetFloat(this.resultData + 7826164, false) * wheelSpeedScale;
            newInfo.WheelSpeedRL = ProcessMemory.GetFloat(this.resultData + 7826168, false) * wheelSpeedScale;
            newInfo.WheelSpeedRR = ProcessMemory.GetFloat(this.resultData + 7826172, false) * wheelSpeedScale;
          }
        }
      }
      catch (Exception)
      {
        // Any failed read resets newInfo and marks the car off track; the status is still passed
        // to Options below.
        newInfo.Reset();
        newInfo.IsOnTrack = false;
      }

      if (Options != null)
      {
        Options.UpdateData(status);
      }
    }

    /// <summary>
    /// Starts from identity, which is what WPF's default(Matrix3D) gives. It rotates about X, then
    /// about Y and Z axes carried through the matrix built so far, converting each angle to degrees
    /// because WPF Quaternion takes degrees.
    /// </summary>
    private Matrix3D CalculateRotationMatrix(double x, double y, double z)
    {
      Matrix3D matrix = default(Matrix3D);
      matrix.Rotate(new Quaternion(new Vector3D(1.0, 0.0, 0.0), TelemetryUtilities.RadToDeg(x)));
      matrix.Rotate(new Quaternion(new Vector3D(0.0, 1.0, 0.0) * matrix, TelemetryUtilities.RadToDeg(y)));
      matrix.Rotate(new Quaternion(new Vector3D(0.0, 0.0, 1.0) * matrix, TelemetryUtilities.RadToDeg(z)));
      return matrix;
    }

    /// <summary>
    /// newInfo is sampled at most once per 10 ms, but info is rebuilt from it on every call, so
    /// readers see the latest values even on calls that skip PollData.
    /// </summary>
    public void Poll()
    {
      if (afterWatch.Elapsed.TotalMilliseconds >= 10.0)
      {
        PollData();
        afterWatch.Restart();
      }

      info = new TelemetryInfo(newInfo);
    }

    public struct RTCarInfo
    {
      public ProcessMath.Quaternionf Quat;

      public ProcessMath.Vector4f Pos;

      public ProcessMath.Vector4f Unk1;

      public ProcessMath.Vector4f Unk2;

      public ProcessMath.Vector4f Vel;

      public ProcessMath.Vector4f Spn;
    }
  }
}
