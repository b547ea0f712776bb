/*
 * Turns Forza car data into TelemetryInfo motion values, from one of two sources chosen by
 * Options.ListenMode: UDP datagrams on a loopback port (mode 0) or direct reads of the running
 * game's memory (mode 1). StartUp opens the chosen source and PollData reads it each tick into the
 * shared newInfo object, reporting a status text through Options.UpdateData. Poll then publishes a
 * snapshot as Info. In memory mode the game version is picked from the process file name, a base
 * pointer is found once by byte-pattern search, and a pointer chain from it is walked again at
 * most every five seconds.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using PlatformCommon;
using PlatformCommon.Filter;
using PlatformCommon.Interface;
using PlatformCommon.ProcessMemory;
using ForzaCore;

namespace Forza {
  public class Telemetry {
    /// <summary>
    /// Supplies the process name used both for the first search in StartUp and for the repeated
    /// search when the process is lost.
    /// </summary>
    private IModule _module;



    /// <summary>
    /// Stays None until PollData sees a known process file name, and keeps its last value when the
    /// name is not in the list.
    /// </summary>
    public enum GameVersion {
      None,
      Forza6,
      Forza7,
      Forza2023,
      ForzaHorizon3,
      ForzaHorizon4,
      ForzaHorizon5,
    }

    private bool isInitialized;
    public bool IsInitialized => isInitialized;

    /// <summary>
    /// Set once the pattern search has resolved mainPointer. It is cleared by StartUp in memory
    /// mode and whenever the process is not found, which forces a new search.
    /// </summary>
    private bool pointerLocked;
    /// <summary>
    /// Address resolved from the pattern match. It is the root of the pointer chain that is walked
    /// to reach mainResult.
    /// </summary>
    private long mainPointer;
    /// <summary>
    /// Last pointer-chain report. It is rebuilt only on each five-second refresh and is appended to
    /// the status text on every poll in between.
    /// </summary>
    private string strResult = string.Empty;

    /// <summary>
    /// Forza7 only: the level-2 object, where the session time double is read.
    /// </summary>
    private long sessionResult;
    /// <summary>
    /// Base address of the car data in game memory. Zero means "no car" and makes PollData report
    /// off-track and stop early. It is reset to 0 each time a pointer is locked, so no data is read
    /// until the next chain refresh fills it.
    /// </summary>
    private long mainResult;

    /// <summary>
    /// Limits process re-searches to about one per second while the game is not running.
    /// </summary>
    Stopwatch findWatch = Stopwatch.StartNew();
    /// <summary>
    /// Time since the last UDP packet that was accepted. After more than 1000 ms the UDP path
    /// reports "Waiting" and off-track. In memory mode it is never restarted, and Forza6 uses its
    /// running value as PacketTime.
    /// </summary>
    Stopwatch packetWatch = Stopwatch.StartNew();
    /// <summary>
    /// Gates the pointer-chain refresh to runs more than five seconds apart. It starts at
    /// construction, so a lock made within the first five seconds waits for the rest of that time.
    /// </summary>
    Stopwatch resultWatch = Stopwatch.StartNew();
    /// <summary>
    /// Last game time seen, in seconds. Both modes share it: the UDP path uses it to drop packets
    /// with a repeated timestamp, and memory mode compares the next read against it to detect a
    /// paused game.
    /// </summary>
    private double sessionTimeLast = 0;
    /// <summary>
    /// Restarted in memory mode whenever the game time changes. If it runs past one second the car
    /// counts as off-track. The UDP path reads its elapsed milliseconds as the time input for the
    /// rumble generators.
    /// </summary>
    Stopwatch sessionWatch = Stopwatch.StartNew();
    private double sessionTimeLastDash = 0;


    /// <summary>
    /// Published snapshot. Poll replaces it after each PollData, so readers of Info see one
    /// finished update at a time.
    /// </summary>
    private TelemetryInfo info;
    public TelemetryInfo Info => info;

    /// <summary>
    /// Work object that PollData updates in place, field by field. A poll that returns early leaves
    /// the fields from earlier polls untouched.
    /// </summary>
    private TelemetryInfo newInfo;
    public TelemetryInfo NewInfo => newInfo;

    private bool wasRaceOn;

    Stopwatch deltaWatch = Stopwatch.StartNew();
    Stopwatch afterWatch = Stopwatch.StartNew();
    /// <summary>
    /// UDP warm-up counter. It counts position changes seen while not racing, up to the tenth. It
    /// is reset whenever a packet says the race is off or when packets stop for over a second.
    /// </summary>
    private int packetCount;

    List<TelemetryInfo> lastInfos = new List<TelemetryInfo>();
    private Vector3D oldPosition;
    private bool initialPosition = true;
    private double oldYaw = 0;
    /// <summary>
    /// Smooths the vertical speed that the UDP path derives from position changes.
    /// </summary>
    private LowPass lowPass = new LowPass(16, 0.25);

    /// <summary>
    /// Bound in StartUp for mode 0 and closed by ShutDown. While it is null, PollData only reports
    /// that the client is not initialized.
    /// </summary>
    private UdpClient udpClient;
    private UdpClient udpForward;
    private IPEndPoint listenEndPoint;
    private IPEndPoint remotEndPoint;

    private List<IPEndPoint> forwardEndPoints;

    /// <summary>
    /// One generator per wheel, so each wheel's rumble signal keeps its own state between packets.
    /// </summary>
    private SmoothSignalGenerator rumbleStripFL = new SmoothSignalGenerator();
    private SmoothSignalGenerator rumbleStripFR = new SmoothSignalGenerator();
    private SmoothSignalGenerator rumbleStripRL = new SmoothSignalGenerator();
    private SmoothSignalGenerator rumbleStripRR = new SmoothSignalGenerator();

    /// <summary>
    /// Most recent parsed UDP packet. It is replaced on every accepted datagram.
    /// </summary>
    private DataPacket data = new DataPacket();

    public Options Options;

    /// <summary>
    /// Both info and newInfo are built with the same key. Any settings change triggers ShutDown
    /// through the Options event.
    /// </summary>
    public Telemetry(IModule module, string key) {
      _module = module;
      info = new TelemetryInfo(key);
      newInfo = new TelemetryInfo(key);

      this.Options = new Options();
      this.Options.SettingsChanged += Options_SettingsChanged;
    }

    /// <summary>
    /// Only closes the sockets and clears isInitialized. Nothing here reopens them, so StartUp has
    /// to run again before data flows under the new settings.
    /// </summary>
    private void Options_SettingsChanged() {
      ShutDown();
    }

    /// <summary>
    /// Mode 0 binds a UDP socket to the loopback address only, so datagrams from other machines
    /// never reach it. Any other mode clears the pointer lock and starts the process search. Any
    /// exception, for example a port already in use, leaves isInitialized false.
    /// </summary>
    public void StartUp() {
      try {
        if (Options.ListenMode == 0) {
          listenEndPoint = new IPEndPoint(IPAddress.Loopback, Options.ListenPort);
          udpClient = new UdpClient(listenEndPoint);
        } else {
          pointerLocked = false;

          ProcessMemory.Find(_module.ProcessName);
        }

        isInitialized = true;
      } catch (Exception) {
        isInitialized = false;
      }
    }

    /// <summary>
    /// Safe to call repeatedly: each socket is closed only when it is non-null and then set to
    /// null. Exceptions are swallowed, so isInitialized may stay true if Close throws.
    /// </summary>
    public void ShutDown() {
      try {
        if (udpClient != null) {
          udpClient.Close();
          udpClient = null;
        }

        if (udpForward != null) {
          udpForward.Close();
          udpForward = null;
        }

        isInitialized = false;
      } catch (Exception) {

      }
    }

    /// <summary>
    /// Reads every field through FMData, whose static BufferOffset must already be set by
    /// AdjustToBufferType for this buffer. The fields above are read for every buffer type. Without
    /// dash, the position, speed, lap, pedal, gear and steering fields keep the initial values of a
    /// new DataPacket.
    /// </summary>
    private DataPacket ParseData(byte[] packet, bool dash = false) {
      DataPacket data = new DataPacket();

      data.IsRaceOn = FMData.IsRaceOn(packet);
      data.TimestampMS = FMData.TimestampMs(packet);

      data.EngineMaxRpm = FMData.EngineMaxRpm(packet);
      data.EngineIdleRpm = FMData.EngineIdleRpm(packet);
      data.CurrentEngineRpm = FMData.CurrentEngineRpm(packet);

      data.AccelerationX = FMData.AccelerationX(packet);
      data.AccelerationY = FMData.AccelerationY(packet);
      data.AccelerationZ = FMData.AccelerationZ(packet);

      data.VelocityX = FMData.VelocityX(packet);
      data.VelocityY = FMData.VelocityY(packet);
      data.VelocityZ = FMData.VelocityZ(packet);

      data.AngularVelocityX = FMData.AngularVelocityX(packet);
      data.AngularVelocityY = FMData.AngularVelocityY(packet);
      data.AngularVelocityZ = FMData.AngularVelocityZ(packet);

      data.Yaw = FMData.Yaw(packet);
      data.Pitch = FMData.Pitch(packet);
      data.Roll = FMData.Roll(packet);

      data.NormalizedSuspensionTravelFrontLeft = FMData.NormSuspensionTravelFl(packet);
      data.NormalizedSuspensionTravelFrontRight = FMData.NormSuspensionTravelFr(packet);
      data.NormalizedSuspensionTravelRearLeft = FMData.NormSuspensionTravelRl(packet);
      data.NormalizedSuspensionTravelRearRight = FMData.NormSuspensionTravelRr(packet);

      data.TireSlipRatioFrontLeft = FMData.TireSlipRatioFl(packet);
      data.TireSlipRatioFrontRight = FMData.TireSlipRatioFr(packet);
      data.TireSlipRatioRearLeft = FMData.TireSlipRatioRl(packet);
      data.TireSlipRatioRearRight = FMData.TireSlipRatioRr(packet);

      data.WheelRotationSpeedFrontLeft = FMData.WheelRotationSpeedFl(packet);
      data.WheelRotationSpeedFrontRight = FMData.WheelRotationSpeedFr(packet);
      data.WheelRotationSpeedRearLeft = FMData.WheelRotationSpeedRl(packet);
      data.WheelRotationSpeedRearRight = FMData.WheelRotationSpeedRr(packet);

      data.WheelOnRumbleStripFrontLeft = FMData.WheelOnRumbleStripFl(packet);
      data.WheelOnRumbleStripFrontRight = FMData.WheelOnRumbleStripFr(packet);
      data.WheelOnRumbleStripRearLeft = FMData.WheelOnRumbleStripRl(packet);
      data.WheelOnRumbleStripRearRight = FMData.WheelOnRumbleStripRr(packet);

      data.WheelInPuddleDepthFrontLeft = FMData.WheelInPuddleFl(packet);
      data.WheelInPuddleDepthFrontRight = FMData.WheelInPuddleFr(packet);
      data.WheelInPuddleDepthRearLeft = FMData.WheelInPuddleRl(packet);
      data.WheelInPuddleDepthRearRight = FMData.WheelInPuddleRr(packet);

      data.SurfaceRumbleFrontLeft = FMData.SurfaceRumbleFl(packet);
      data.SurfaceRumbleFrontRight = FMData.SurfaceRumbleFr(packet);
      data.SurfaceRumbleRearLeft = FMData.SurfaceRumbleRl(packet);
      data.SurfaceRumbleRearRight = FMData.SurfaceRumbleRr(packet);

      data.TireSlipAngleFrontLeft = FMData.TireSlipAngleFl(packet);
      data.TireSlipAngleFrontRight = FMData.TireSlipAngleFr(packet);
      data.TireSlipAngleRearLeft = FMData.TireSlipAngleRl(packet);
      data.TireSlipAngleRearRight = FMData.TireSlipAngleRr(packet);

      data.TireCombinedSlipFrontLeft = FMData.TireCombinedSlipFl(packet);
      data.TireCombinedSlipFrontRight = FMData.TireCombinedSlipFr(packet);
      data.TireCombinedSlipRearLeft = FMData.TireCombinedSlipRl(packet);
      data.TireCombinedSlipRearRight = FMData.TireCombinedSlipRr(packet);

      data.SuspensionTravelMetersFrontLeft = FMData.SuspensionTravelMetersFl(packet);
      data.SuspensionTravelMetersFrontRight = FMData.SuspensionTravelMetersFr(packet);
      data.SuspensionTravelMetersRearLeft = FMData.SuspensionTravelMetersRl(packet);
      data.SuspensionTravelMetersRearRight = FMData.SuspensionTravelMetersRr(packet);

      data.CarOrdinal = FMData.CarOrdinal(packet);
      data.CarClass = FMData.CarClass(packet);
      data.CarPerformanceIndex = FMData.CarPerformanceIndex(packet);
      data.DrivetrainType = FMData.DriveTrain(packet);
      data.NumCylinders = FMData.NumCylinders(packet);

      // Only DASH-type buffers carry these fields. Because position stays at its initial value for
      // other buffers, the position-derived vertical speed in PollData does not change for them.
      if (dash) {
        data.PositionX = FMData.PositionX(packet);
        data.PositionY = FMData.PositionY(packet);
        data.PositionZ = FMData.PositionZ(packet);

        data.Speed = FMData.Speed(packet);
        data.Power = FMData.Power(packet);
        data.Torque = FMData.Torque(packet);

        data.TireTempFl = FMData.TireTempFl(packet);
        data.TireTempFr = FMData.TireTempFr(packet);
        data.TireTempRl = FMData.TireTempRl(packet);
        data.TireTempRr = FMData.TireTempRr(packet);

        data.Boost = FMData.Boost(packet);
        data.Fuel = FMData.Fuel(packet);
        data.Distance = FMData.Distance(packet);
        data.BestLapTime = FMData.BestLapTime(packet);
        data.LastLapTime = FMData.LastLapTime(packet);
        data.CurrentLapTime = FMData.CurrentLapTime(packet);
        data.CurrentRaceTime = FMData.CurrentRaceTime(packet);
        data.Lap = FMData.Lap(packet);
        data.RacePosition = FMData.RacePosition(packet);

        data.Accelerator = FMData.Accelerator(packet);
        data.Brake = FMData.Brake(packet);
        data.Clutch = FMData.Clutch(packet);
        data.Handbrake = FMData.Handbrake(packet);
        data.Gear = FMData.Gear(packet);
        data.Steer = FMData.Steer(packet);

        data.NormalDrivingLine = FMData.NormalDrivingLine(packet);
        data.NormalAiBrakeDifference = FMData.NormalAiBrakeDifference(packet);
      }

      return data;
    }

    private enum BufferType {
      UNKNOWN, SLED, DASH
    }

    /// <summary>
    /// Maps a datagram length to its layout and sets FMData.BufferOffset as a side effect. The
    /// offset is global state that ParseData depends on, so this must run first. Worked case: a
    /// 324-byte datagram sets offset 12 and is parsed as DASH. Any length not listed returns
    /// UNKNOWN and leaves the previous offset in place.
    /// </summary>
    private BufferType AdjustToBufferType(int bufferLength) {
      switch (bufferLength) {
        case 232:
          FMData.BufferOffset = 0;
          return BufferType.SLED;
        case 311:
          FMData.BufferOffset = 0;
          return BufferType.DASH;
        case 331:
          FMData.BufferOffset = 0;
          return BufferType.DASH;
        case 324:
          FMData.BufferOffset = 12;
          return BufferType.DASH;
      }

      return BufferType.UNKNOWN;
    }

    /// <summary>
    /// Read as one raw block from mainResult for Forza6 and Forza7. The field order fixes the byte
    /// offsets: sixteen floats (64 bytes) come before m11. Adding, removing or reordering fields
    /// shifts every later value.
    /// </summary>
    public struct RTCarInfo  
    {
      public float mUnkX, mUnkY, mUnkZ, mUnkW;
      public float mSpdX, mSpdY, mSpdZ, mSpdW;
      public float mSpnX, mSpnY, mSpnZ, mSpnW;

      public float mPosX, mPosY, mPosZ, mPosW;

      public float m11, m12, m13, m14;
      public float m21, m22, m23, m24;
      public float m31, m32, m33, m34;
    }

    /// <summary>
    /// Raw layout read at mainResult for Horizon 3. Mat is the eighth member, and its place in the
    /// order decides where the rotation values are read from.
    /// </summary>
    public struct RTCarInfoFH3 {
      public ProcessMath.Vector4f UnkV1;
      public ProcessMath.Vector4f Velocity;
      public ProcessMath.Vector4f Spin;
      public ProcessMath.Vector4f Pos;
      public ProcessMath.Vector4f UnkV2;
      public ProcessMath.Vector4f UnkV3;
      public ProcessMath.Vector4f UnkV4;
      public ProcessMath.Matrix3x4f Mat;
    }

    /// <summary>
    /// Horizon 4 layout. It differs from the Horizon 3 one by six extra vectors before Mat, which
    /// moves the matrix further into the block.
    /// </summary>
    public struct RTCarInfoFH4 {
      public ProcessMath.Vector4f UnkV1;
      public ProcessMath.Vector4f Velocity;
      public ProcessMath.Vector4f Spin;
      public ProcessMath.Vector4f Pos;
      public ProcessMath.Vector4f UnkV2;
      public ProcessMath.Vector4f UnkV3;
      public ProcessMath.Vector4f UnkV4;
      public ProcessMath.Vector4f UnkV5;
      public ProcessMath.Vector4f UnkV6;
      public ProcessMath.Vector4f UnkV7;
      public ProcessMath.Vector4f UnkV8;
      public ProcessMath.Vector4f UnkV9;
      public ProcessMath.Vector4f UnkV10;

      public ProcessMath.Matrix4x3f Mat;
    }

    /// <summary>
    /// Horizon 5 layout. It has its own member order with Mat in the middle, and only Velocity,
    /// Spin and Mat are read from it in PollData.
    /// </summary>
    public struct RTCarInfoFH5 {
      public ProcessMath.Vector4f UnkV1;
      public ProcessMath.Vector4f Velocity;
      public ProcessMath.Vector4f Spin;

      public ProcessMath.Vector4f Pos;
      public ProcessMath.Vector4f Pos2;

      public ProcessMath.Vector4f UnkV2;
      public ProcessMath.Vector4f UnkV3;

      public ProcessMath.Matrix4x3f Mat;

      public ProcessMath.Vector4f UnkV7;
      public ProcessMath.Vector4f UnkV8;
      public ProcessMath.Vector4f UnkV9;
      public ProcessMath.Vector4f UnkV10;

      public ProcessMath.Matrix4x3f Mat2;
    }

    private GameVersion gameVersion = GameVersion.None;

    private RTCarInfo carInfo = new RTCarInfo();
    private RTCarInfoFH3 carInfoFH3 = new RTCarInfoFH3();
    private RTCarInfoFH4 carInfoFH4 = new RTCarInfoFH4();
    private RTCarInfoFH5 carInfoFH5 = new RTCarInfoFH5();

    /// <summary>
    /// Handles one tick for the current mode. Mode 0 handles at most one datagram per call. Mode 1
    /// finds the process, locks a pointer and refreshes the chain, then reads the car data. Every
    /// path ends by passing a status text to Options.UpdateData.
    /// </summary>
    public void PollData() {
      int listenMode = Options.ListenMode;

      if (listenMode == 0) {
        string strInfo = string.Empty;

        // UDP mode without a socket, before StartUp or after ShutDown, only reports its state.
        if (udpClient == null) {
          strInfo += "UDP: Client Not Initialized" + Environment.NewLine;
          if (Options != null) {
            Options.UpdateData(strInfo);
          }
          return;
        }

        // Receive is called only when bytes are waiting, so the poll never blocks. Each call takes
        // a single datagram even if more are queued.
        if (udpClient.Available > 0) {
          // Receive overwrites this with the sender's address. It is reset to the listen endpoint
          // before each call.
          remotEndPoint = listenEndPoint;
          var receviedData = udpClient.Receive(ref remotEndPoint);

          BufferType bufferType = AdjustToBufferType(receviedData.Length);

          // A datagram of unknown length is dropped: newInfo and packetWatch are left unchanged.
          if (bufferType == BufferType.UNKNOWN) {
            strInfo += "UDP: Buffer Incorrect Length (" + receviedData.Length + ")" + Environment.NewLine;
            if (Options != null) {
              Options.UpdateData(strInfo);
            }

            return;
          }

          // DASH buffers are parsed with their extra fields. SLED buffers leave those fields at
          // their initial values.
          data = ParseData(receviedData, bufferType == BufferType.DASH);

          // Worked case: a timestamp of 12500 ms gives curTime 12.5 s. If the last one was also
          // 12500, deltaTime is 0 and the packet is skipped. A skipped packet does not restart
          // packetWatch, so a stream of repeated timestamps ends up reported as "Waiting".
          double curTime = data.TimestampMS / 1000.0;
          double deltaTime = curTime - sessionTimeLast;
          sessionTimeLast = curTime;

          if (deltaTime == 0) {
            return;
          }

          // A packet that says the race is off restarts the ten-change warm-up for the derived
          // vertical speed.
          if (!data.IsRaceOn) {
            packetCount = 0;
          }

          newInfo.IsOnTrack = data.IsRaceOn;
          newInfo.PacketTime = data.TimestampMS;

          // Converts the game's accelerations to g and remaps the axes: X becomes negated lateral,
          // Z becomes longitudinal and Y becomes vertical.
          newInfo.Lateral = -TelemetryUtilities.MS2ToGee(data.AccelerationX);
          newInfo.Longitudinal = TelemetryUtilities.MS2ToGee(data.AccelerationZ);
          newInfo.Vertical = TelemetryUtilities.MS2ToGee(data.AccelerationY);

          newInfo.Pitch = -data.Pitch;
          newInfo.Roll = -data.Roll;
          newInfo.Yaw = -data.Yaw;

          // The output swaps Y and Z relative to the packet's position fields.
          newInfo.PositionX = data.PositionX;
          newInfo.PositionY = data.PositionZ;
          newInfo.PositionZ = data.PositionY;

          // Derives vertical speed from position, using the wall-clock time since the last
          // position change rather than the packet timestamp.
          Vector3D position = new Vector3D(data.PositionX, data.PositionY, data.PositionZ);
          // Equal positions are skipped, so deltaWatch keeps running and the next change is
          // divided by the whole gap. Worked case: a Y change of 0.5 over 0.05 s gives a speed
          // vector Y of 10.
          if (position != oldPosition) {
            var delta = deltaWatch.Elapsed;
            double deltaS = delta.TotalMilliseconds / 1000.0f;
            deltaWatch.Restart();

            Vector3D speedVector = (position - oldPosition) / deltaS;
            oldPosition = position;

            // Only after ten position changes while racing is the filtered value used. Until then
            // the output is 0, the filter is reset to its initial state, and the counter advances.
            if (data.IsRaceOn && packetCount >= 10) {
              newInfo.VelocityZ = lowPass.Add(speedVector.Y);

            } else {
              newInfo.VelocityZ = 0;
              lowPass.SetInitial();
              packetCount++;
            }
          }

          newInfo.VelocityX = data.VelocityX;
          newInfo.VelocityY = data.VelocityZ;

          // Angular velocity is negated and its Y and Z axes are swapped to match the output
          // frame.
          newInfo.SpinX = -data.AngularVelocityX;
          newInfo.SpinY = -data.AngularVelocityZ;
          newInfo.SpinZ = -data.AngularVelocityY;

          // Limits shared by the four rumble formulas. The second Generate argument is 1000 /
          // max(200 - wheelSpeed, 40). The amplitude is 0.01 times min(|wheelSpeed|, 10) / 10.
          double iMaxGen = 0.01, minRpm = 10, minRpmGen = 40, idleRpm = 200;

          // Worked case: at wheel speed 50 the argument is 1000/150 ≈ 6.67 and the scale is 0.01.
          // At speed 5 the argument is 1000/195 ≈ 5.13 and the scale is 0.005. From speed 160 up,
          // the argument stays at 1000/40 = 25. A wheel that is not on a rumble strip adds 0.
          double rumbleStripGeneratedFL = data.WheelOnRumbleStripFrontLeft ? rumbleStripFL.Generate(SignalGenerator.EffectType.Sine, (1000.0 / Math.Max(idleRpm - data.WheelRotationSpeedFrontLeft, minRpmGen)), 0,
                              sessionWatch.ElapsedMilliseconds) * iMaxGen * (Math.Min(Math.Abs(data.WheelRotationSpeedFrontLeft), minRpm) / minRpm) : 0;

          double rumbleStripGeneratedFR = data.WheelOnRumbleStripFrontRight ? rumbleStripFR.Generate(SignalGenerator.EffectType.Sine, (1000.0 / Math.Max(idleRpm - data.WheelRotationSpeedFrontRight, minRpmGen)), 0,
                              sessionWatch.ElapsedMilliseconds) * iMaxGen * (Math.Min(Math.Abs(data.WheelRotationSpeedFrontRight), minRpm) / minRpm) : 0;

          double rumbleStripGeneratedRL = data.WheelOnRumbleStripRearLeft ? rumbleStripRL.Generate(SignalGenerator.EffectType.Sine, (1000.0 / Math.Max(idleRpm - data.WheelRotationSpeedRearLeft, minRpmGen)), 0,
                              sessionWatch.ElapsedMilliseconds) * iMaxGen * (Math.Min(Math.Abs(data.WheelRotationSpeedRearLeft), minRpm) / minRpm) : 0;

          double rumbleStripGeneratedRR = data.WheelOnRumbleStripRearRight ? rumbleStripRR.Generate(SignalGenerator.EffectType.Sine, (1000.0 / Math.Max(idleRpm - data.WheelRotationSpeedRearRight, minRpmGen)), 0,
                              sessionWatch.ElapsedMilliseconds) * iMaxGen * (Math.Min(Math.Abs(data.WheelRotationSpeedRearRight), minRpm) / minRpm) : 0;

          newInfo.WheelSpeedFL = data.WheelRotationSpeedFrontLeft;
          newInfo.WheelSpeedFR = data.WheelRotationSpeedFrontRight;
          newInfo.WheelSpeedRL = data.WheelRotationSpeedRearLeft;
          newInfo.WheelSpeedRR = data.WheelRotationSpeedRearRight;

          // The rumble signal is added on top of the real suspension travel, so it reaches the
          // output as a small suspension offset.
          newInfo.SuspensionFL = rumbleStripGeneratedFL + data.SuspensionTravelMetersFrontLeft;
          newInfo.SuspensionFR = rumbleStripGeneratedFR + data.SuspensionTravelMetersFrontRight;
          newInfo.SuspensionRL = rumbleStripGeneratedRL + data.SuspensionTravelMetersRearLeft;
          newInfo.SuspensionRR = rumbleStripGeneratedRR + data.SuspensionTravelMetersRearRight;

          // Worked cases: a packet gear of 0 becomes 1 and is then set to 0. Gear 1 becomes 2, and
          // gear 10 becomes 11 and is then set to 1. No other value is remapped.
          newInfo.Gear = data.Gear + 1;

          if (newInfo.Gear == 1) {
            newInfo.Gear = 0;
          }

          if (newInfo.Gear == 11) {
            newInfo.Gear = 1;
          }

          // The factor equals 1/255, so an input of 255 gives 1.0 and 0 gives 0.
          newInfo.Throttle = data.Accelerator * 0.00392156862745098;
          newInfo.Brake = data.Brake * 0.00392156862745098;
          newInfo.Clutch = data.Clutch * 0.00392156862745098;

          newInfo.RPM = data.CurrentEngineRpm;
          newInfo.Speed = data.Speed;

          // Only a fully processed packet restarts the one-second silence timer.
          packetWatch.Restart();
        } else if (packetWatch.ElapsedMilliseconds > 1000) {
          packetCount = 0;
          newInfo.IsOnTrack = false;
        }

        if (packetWatch.ElapsedMilliseconds > 1000) {
          strInfo += "UDP: Waiting" + Environment.NewLine;
        } else {
          strInfo += "UDP: Receiving" + Environment.NewLine;
          strInfo += "OnTrack: " + newInfo.IsOnTrack + Environment.NewLine;
        }
        if (Options != null) {
          Options.UpdateData(strInfo);
        }
      } else if (listenMode == 1) {
        string strInfo = string.Empty;

        if (ProcessMemory.IsRunning) {
          strInfo += "Process: Found" + Environment.NewLine;

          try {
            // Only these file names set a version. Any other name keeps the previous value, which
            // is None until a match is seen.
            switch (ProcessMemory.ProcessFileName) {
              case "forza_gaming.desktop.x64_release_final":
                gameVersion = GameVersion.Forza2023;
                break;
              case "forzahorizon4":
              case "forzahorizon4demo":
                gameVersion = GameVersion.ForzaHorizon4;
                break;
              case "forzahorizon5":
                gameVersion = GameVersion.ForzaHorizon5;
                break;
              case "forzamotorsport7":
                gameVersion = GameVersion.Forza7;
                break;
              case "forzamotorsportapex":
                gameVersion = GameVersion.Forza6;
                break;
              case "forza_x64_release_final":
                gameVersion = GameVersion.ForzaHorizon3;
                break;
            }

            strInfo += "Game Version: " + gameVersion.ToString() + Environment.NewLine;

            strInfo += "Pointer Locked: " + pointerLocked.ToString() + Environment.NewLine;

            // Until a pointer is locked, every poll runs the pattern search for the current
            // version and then returns, so no car data is read on a poll that locks. With version
            // None nothing is searched and the poll returns each time.
            if (!pointerLocked) {
              switch (gameVersion) {
                case GameVersion.Forza6: {
                    byte[] pattern = new byte[11] { 0x0F, 0x11, 0x41, 0x08, 0x48, 0x8B, 0x41, 0x18, 0x45, 0x8B, 0xFC };
                    long match = ProcessMemory.FindKey(pattern);

                    if (match > 0) {
                      // The 32-bit value just before the match is added to the match address to
                      // form the pointer root.
                      mainPointer = match + ProcessMemory.GetInt(match - 4);

                      mainResult = 0;
                      pointerLocked = true;
                    }
                  }
                  break;

                case GameVersion.Forza7: {
                    byte[] pattern = new byte[16] { 0x48, 0x85, 0xC9, 0x74, 0x19, 0x0F, 0xB6, 0x51, 0x08, 0x84, 0xD2, 0x74, 0x11, 0x0F, 0xB6, 0xD0 };
                    long match = ProcessMemory.FindKey(pattern);

                    if (match > 0) {
                      // Worked case: with the 16-byte pattern, address is the match plus 23, and
                      // the displacement is read at match plus 19.
                      long address = match + pattern.Length + 7;
                      mainPointer = address + ProcessMemory.GetInt(address - 4);

                      mainResult = 0;
                      pointerLocked = true;
                    }
                  }
                  break;

                case GameVersion.ForzaHorizon3:
                case GameVersion.ForzaHorizon4:
                case GameVersion.ForzaHorizon5: {
                    // The text form allows "?" wildcard bytes, so one pattern serves all three
                    // Horizon versions. Address is the match plus 12, and the displacement sits in
                    // the four bytes just before it.
                    string pattern = "48 89 44 24 20 48 8D 0D ? ? ? ? 44 8D 42 FC";
                    long match = ProcessMemory.FindKey(pattern);

                    if (match > 0) {
                      long address = match + 12;
                      mainPointer = address + ProcessMemory.GetInt(address - 4);

                      mainResult = 0;
                      pointerLocked = true;
                    }
                  }
                  break;
              }

              if (Options != null) {
                Options.UpdateData(strInfo);
              }
              return;
            }

            // The chain is walked again at most once every five seconds, so a moved car object is
            // picked up with up to five seconds' delay.
            if (resultWatch.Elapsed.TotalSeconds > 5) {
              switch (gameVersion) {
                case GameVersion.Forza6: {
                    // For this version and the three Horizon ones, mainResult is replaced only
                    // when level2 is non-zero. Otherwise the earlier result is kept.
                    long level1 = ProcessMemory.GetLong(mainPointer);
                    long level2 = ProcessMemory.GetLong(level1 + 0x190);
                    long level3 = level2 - 0x450;

                    if (level2 != 0) {
                      mainResult = level3;
                    }

                    strResult = string.Empty;
                    strResult += "Main Pointer: " + mainPointer.ToString("X") + Environment.NewLine;
                    strResult += "Level 1: " + level1.ToString("X") + Environment.NewLine;
                    strResult += "Level 2: " + level2.ToString("X") + Environment.NewLine;
                    strResult += "Level 3: " + level3.ToString("X") + Environment.NewLine;
                  }
                  break;

                case GameVersion.Forza7: {
                    long level1 = ProcessMemory.GetLong(mainPointer);

                    // Unlike the other versions, any zero link here resets mainResult to 0, which
                    // stops the car reads until a later refresh succeeds.
                    if (level1 == 0) {
                      mainResult = 0;
                      break;
                    }

                    long level2 = ProcessMemory.GetLong(level1 + 0x218);

                    if (level2 == 0) {
                      mainResult = 0;
                      break;
                    }

                    long level3 = ProcessMemory.GetLong(level2 + 0x1E0);

                    if (level3 == 0) {
                      mainResult = 0;
                      break;
                    }

                    // level2 also holds the session time that the Forza7 branch below reads for
                    // its paused-game check.
                    sessionResult = level2;

                    // The pointer count is read from the level2 object.
                    int count = ProcessMemory.GetInt(level2 + 0x1E8);
                    // 0x150 is 336, the same address the Forza7 on-track check reads. Right after
                    // a refresh, that check therefore compares against a freshly read time.
                    sessionTimeLast = ProcessMemory.GetDouble(sessionResult + 0x150);

                    long level4 = 0;

                    // Only the entry at index 10 is accepted. If count is 10 or less, or that
                    // entry is zero, mainResult keeps its previous value and level4 shows the last
                    // entry read.
                    for (int i = 0; i < count; i++) {
                      level4 = ProcessMemory.GetLong(level3 + i * 8);

                      if (level4 != 0 && i == 10) {
                        mainResult = level4;
                        break;
                      }
                    }

                    strResult = string.Empty;
                    strResult += "Main Pointer: " + mainPointer.ToString("X") + Environment.NewLine;
                    strResult += "Level 1: " + level1.ToString("X") + Environment.NewLine;
                    strResult += "Level 2: " + level2.ToString("X") + Environment.NewLine;
                    strResult += "Level 3: " + level3.ToString("X") + Environment.NewLine;
                    strResult += "Level 4: " + level4.ToString("X") + Environment.NewLine;
                  }
                  break;

                case GameVersion.ForzaHorizon3: {
                    long level1 = ProcessMemory.GetLong(mainPointer);
                    long level2 = ProcessMemory.GetLong(level1 + 496);
                    long level3 = level2 - 1200;

                    if (level2 != 0) {
                      mainResult = level3;
                    }

                    strResult = string.Empty;
                    strResult += "Main Pointer: " + mainPointer.ToString("X") + Environment.NewLine;
                    strResult += "Level 1: " + level1.ToString("X") + Environment.NewLine;
                    strResult += "Level 2: " + level2.ToString("X") + Environment.NewLine;
                  }
                  break;

                case GameVersion.ForzaHorizon4: {
                    long level1 = ProcessMemory.GetLong(mainPointer);
                    long level2 = ProcessMemory.GetLong(level1 + 480);
                    long level3 = level2 - 1360;

                    if (level2 != 0) {
                      mainResult = level3;
                    }

                    strResult = string.Empty;
                    strResult += "Main Pointer: " + mainPointer.ToString("X") + Environment.NewLine;
                    strResult += "Level 1: " + level1.ToString("X") + Environment.NewLine;
                    strResult += "Level 2: " + level2.ToString("X") + Environment.NewLine;
                  }
                  break;

                case GameVersion.ForzaHorizon5: {
                    long level1 = ProcessMemory.GetLong(mainPointer);
                    long level2 = ProcessMemory.GetLong(level1 + 480);
                    long level3 = level2 - 1376;

                    if (level2 != 0) {
                      mainResult = level3;
                    }

                    strResult = string.Empty;
                    strResult += "Main Pointer: " + mainPointer.ToString("X") + Environment.NewLine;
                    strResult += "Level 1: " + level1.ToString("X") + Environment.NewLine;
                    strResult += "Level 2: " + level2.ToString("X") + Environment.NewLine;
                  }
                  break;
              }

              // Restarted even when the walk broke out early.
              resultWatch.Restart();
            }

            strInfo += strResult;
            strInfo += "Result: " + mainResult.ToString("X") + Environment.NewLine;

            // Without a car base, the poll stops here and reports off-track.
            if (mainResult == 0) {
              newInfo.IsOnTrack = false;
              strInfo += "OnTrack: " + newInfo.IsOnTrack + Environment.NewLine;
              if (Options != null) {
                Options.UpdateData(strInfo);
              }
              return;
            }

            // Treats the car as off-track when the game time read from memory has stayed the same
            // for more than a second, which is how a paused or stopped game shows up.
            switch (gameVersion) {
              case GameVersion.ForzaHorizon3: {
                  double timeTemp = ProcessMemory.GetDouble(mainResult + 5952);
                  bool onTrack = true;

                  if (timeTemp == sessionTimeLast) {
                    if (sessionWatch.Elapsed.TotalSeconds > 1) {
                      onTrack = false;
                    }
                  } else {
                    sessionWatch.Restart();
                  }

                  newInfo.IsOnTrack = onTrack;
                  sessionTimeLast = timeTemp;

                  newInfo.PacketTime = (long)(timeTemp * 1000);
                }
               
                break;

              case GameVersion.ForzaHorizon4: {
                  double timeTemp = ProcessMemory.GetDouble(mainResult + 6136 + 48);
                  bool onTrack = true;

                  if (timeTemp == sessionTimeLast) {
                    if (sessionWatch.Elapsed.TotalSeconds > 1) {
                      onTrack = false;
                    }
                  } else {
                    sessionWatch.Restart();
                  }

                  newInfo.IsOnTrack = onTrack;
                  sessionTimeLast = timeTemp;

                  newInfo.PacketTime = (long)(timeTemp * 1000);
                }
               
                break;

              case GameVersion.ForzaHorizon5: {
                  double timeTemp = ProcessMemory.GetDouble(mainResult + 6624);
                  bool onTrack = true;

                  if (timeTemp == sessionTimeLast) {
                    if (sessionWatch.Elapsed.TotalSeconds > 1) {
                      onTrack = false;
                    }
                  } else {
                    sessionWatch.Restart();
                  }

                  newInfo.IsOnTrack = onTrack;
                  sessionTimeLast = timeTemp;

                  newInfo.PacketTime = (long)(timeTemp * 1000);
                }
                break;
              // Forza6 has no game time read here: PacketTime is packetWatch's running time and
              // the car always counts as on-track, apart from the RPM check below.
              case GameVersion.Forza6: {
                  newInfo.PacketTime = packetWatch.ElapsedMilliseconds;

                  newInfo.IsOnTrack = true;
                }
                break;
              case GameVersion.Forza7: {
                  double timeTemp = ProcessMemory.GetDouble(sessionResult + 336);
                  bool onTrack = true;

                  if (timeTemp == sessionTimeLast) {
                    if (sessionWatch.Elapsed.TotalSeconds > 1) {
                      onTrack = false;
                    }
                  } else {
                    sessionWatch.Restart();
                  }

                  // A non-zero byte counts as true. The car is on-track only if the time is moving
                  // and this flag is set.
                  bool isRunning = Convert.ToBoolean(ProcessMemory.GetByte(mainResult + 5903));

                  newInfo.IsOnTrack = onTrack & isRunning;
                  sessionTimeLast = timeTemp;

                  newInfo.PacketTime = (long)(timeTemp * 1000);
                }

                break;
            }

            strInfo += "OnTrack: " + newInfo.IsOnTrack + Environment.NewLine;

            // Each branch reads the version's raw layout and takes orientation from its matrix. It
            // then rotates a raw acceleration vector by the matrix's 3x3 part before converting to
            // g, and reads the remaining inputs at fixed offsets.
            switch (gameVersion) {
              case GameVersion.ForzaHorizon3:
                carInfoFH3 = ProcessMemory.Get<RTCarInfoFH3>(mainResult);

                // Yaw comes from atan2 of m11 and m13. Roll and pitch come from atan2 of an
                // element over the length of the other two in its row.
                newInfo.Yaw = -Math.Atan2(carInfoFH3.Mat.m11, carInfoFH3.Mat.m13);
                newInfo.Roll = -Math.Atan2(carInfoFH3.Mat.m12, Math.Sqrt(carInfoFH3.Mat.m11 * carInfoFH3.Mat.m11 + carInfoFH3.Mat.m13 * carInfoFH3.Mat.m13));
                newInfo.Pitch = Math.Atan2(carInfoFH3.Mat.m32, Math.Sqrt(carInfoFH3.Mat.m31 * carInfoFH3.Mat.m31 + carInfoFH3.Mat.m33 * carInfoFH3.Mat.m33));
         
                newInfo.SpinY = -carInfoFH3.Spin.X;
                newInfo.SpinZ = -carInfoFH3.Spin.Y;
                newInfo.SpinX = carInfoFH3.Spin.Z;
                newInfo.VelocityY = carInfoFH3.Velocity.X;
                newInfo.VelocityZ = carInfoFH3.Velocity.Y;
                newInfo.VelocityX = carInfoFH3.Velocity.Z;

                ProcessMath.Vector3f accelerations = ProcessMemory.Get<ProcessMath.Vector3f>(mainResult + 4720);
      

                Vector3D accellVector = new Vector3D();
                // Each output component is one matrix row times the raw acceleration, row by row
                // through the first three columns.
                accellVector.X = carInfoFH3.Mat.m11 * accelerations.X + carInfoFH3.Mat.m12 * accelerations.Y + carInfoFH3.Mat.m13 * accelerations.Z;
                accellVector.Y = carInfoFH3.Mat.m21 * accelerations.X + carInfoFH3.Mat.m22 * accelerations.Y + carInfoFH3.Mat.m23 * accelerations.Z;
                accellVector.Z = carInfoFH3.Mat.m31 * accelerations.X + carInfoFH3.Mat.m32 * accelerations.Y + carInfoFH3.Mat.m33 * accelerations.Z;

                newInfo.Lateral = -TelemetryUtilities.MS2ToGee(accellVector.X);
                newInfo.Longitudinal = (TelemetryUtilities.MS2ToGee(accellVector.Z));
                newInfo.Vertical = (TelemetryUtilities.MS2ToGee(accellVector.Y));

                // The steering, throttle and brake floats are passed on unscaled.
                newInfo.Steering = ProcessMemory.GetFloat(mainResult + 5968, false);
                newInfo.Throttle = ProcessMemory.GetFloat(mainResult + 6012, false);
                newInfo.Brake = ProcessMemory.GetFloat(mainResult + 6016, false);
                // RPM is the stored float times 10.
                newInfo.RPM = ProcessMemory.GetFloat(mainResult + 1528, false) * 10;
                newInfo.Speed = ProcessMemory.GetFloat(mainResult + 7240, false);
                // A gear byte of 0 stays 0 and every other value is raised by one: a stored 1
                // becomes 2.
                byte GearTemp = ProcessMemory.GetByte(mainResult + 3929);
                if (GearTemp > 0)
                  GearTemp = (byte)(GearTemp + 1);
                newInfo.Gear = GearTemp;
                break;
              case GameVersion.ForzaHorizon4:
                carInfoFH4 = ProcessMemory.Get<RTCarInfoFH4>(mainResult);

                newInfo.Yaw = -Math.Atan2(carInfoFH4.Mat.m11, carInfoFH4.Mat.m13);
                newInfo.Roll = -Math.Atan2(carInfoFH4.Mat.m12, Math.Sqrt(carInfoFH4.Mat.m11 * carInfoFH4.Mat.m11 + carInfoFH4.Mat.m13 * carInfoFH4.Mat.m13));
                newInfo.Pitch = Math.Atan2(carInfoFH4.Mat.m32, Math.Sqrt(carInfoFH4.Mat.m31 * carInfoFH4.Mat.m31 + carInfoFH4.Mat.m33 * carInfoFH4.Mat.m33));

                newInfo.SpinY = -carInfoFH4.Spin.X;
                newInfo.SpinZ = -carInfoFH4.Spin.Y;
                newInfo.SpinX = carInfoFH4.Spin.Z;
                newInfo.VelocityY = carInfoFH4.Velocity.X;
                newInfo.VelocityZ = carInfoFH4.Velocity.Y;
                newInfo.VelocityX = carInfoFH4.Velocity.Z;

                ProcessMath.Vector3f accelerations4 = ProcessMemory.Get<ProcessMath.Vector3f>(mainResult + 4944);

                Vector3D accellVector4 = new Vector3D();
                accellVector4.X = carInfoFH4.Mat.m11 * accelerations4.X + carInfoFH4.Mat.m12 * accelerations4.Y + carInfoFH4.Mat.m13 * accelerations4.Z;
                accellVector4.Y = carInfoFH4.Mat.m21 * accelerations4.X + carInfoFH4.Mat.m22 * accelerations4.Y + carInfoFH4.Mat.m23 * accelerations4.Z;
                accellVector4.Z = carInfoFH4.Mat.m31 * accelerations4.X + carInfoFH4.Mat.m32 * accelerations4.Y + carInfoFH4.Mat.m33 * accelerations4.Z;

                newInfo.Lateral = -TelemetryUtilities.MS2ToGee(accellVector4.X);
                newInfo.Longitudinal = (TelemetryUtilities.MS2ToGee(accellVector4.Z));
                newInfo.Vertical = (TelemetryUtilities.MS2ToGee(accellVector4.Y));

                newInfo.Steering = ProcessMemory.GetFloat(mainResult + 6200, false);
                newInfo.Throttle = ProcessMemory.GetFloat(mainResult + 6240, false);
                newInfo.Brake = ProcessMemory.GetFloat(mainResult + 6244, false);
                newInfo.RPM = ProcessMemory.GetFloat(mainResult + 1692, false) * 10;
                // Horizon 4 and 5 divide the stored speed by 10. Horizon 3 uses its float as it
                // is.
                newInfo.Speed = ProcessMemory.GetFloat(mainResult + 4096, false) / 10;

                byte GearTemp4 = ProcessMemory.GetByte(mainResult + 4093);
                if (GearTemp4 > 0)
                  GearTemp4 = (byte)(GearTemp4 + 1);
                newInfo.Gear = GearTemp4;
                break;
              case GameVersion.ForzaHorizon5:
                carInfoFH5 = ProcessMemory.Get<RTCarInfoFH5>(mainResult);

                newInfo.Yaw = -Math.Atan2(carInfoFH5.Mat.m11, carInfoFH5.Mat.m13);
                newInfo.Roll = -Math.Atan2(carInfoFH5.Mat.m12, Math.Sqrt(carInfoFH5.Mat.m11 * carInfoFH5.Mat.m11 + carInfoFH5.Mat.m13 * carInfoFH5.Mat.m13));
                newInfo.Pitch = Math.Atan2(carInfoFH5.Mat.m32, Math.Sqrt(carInfoFH5.Mat.m31 * carInfoFH5.Mat.m31 + carInfoFH5.Mat.m33 * carInfoFH5.Mat.m33));

                newInfo.SpinY = -carInfoFH5.Spin.X;
                newInfo.SpinZ = -carInfoFH5.Spin.Y;
                newInfo.SpinX = carInfoFH5.Spin.Z;
                newInfo.VelocityY = carInfoFH5.Velocity.X;
                newInfo.VelocityZ = carInfoFH5.Velocity.Y;
                newInfo.VelocityX = carInfoFH5.Velocity.Z;

                ProcessMath.Vector3f accelerations5 = ProcessMemory.Get<ProcessMath.Vector3f>(mainResult + 5360);

                Vector3D accellVector5 = new Vector3D();
                accellVector5.X = carInfoFH5.Mat.m11 * accelerations5.X + carInfoFH5.Mat.m12 * accelerations5.Y + carInfoFH5.Mat.m13 * accelerations5.Z;
                accellVector5.Y = carInfoFH5.Mat.m21 * accelerations5.X + carInfoFH5.Mat.m22 * accelerations5.Y + carInfoFH5.Mat.m23 * accelerations5.Z;
                accellVector5.Z = carInfoFH5.Mat.m31 * accelerations5.X + carInfoFH5.Mat.m32 * accelerations5.Y + carInfoFH5.Mat.m33 * accelerations5.Z;

                newInfo.Lateral = -TelemetryUtilities.MS2ToGee(accellVector5.X);
                newInfo.Longitudinal = (TelemetryUtilities.MS2ToGee(accellVector5.Z));
                newInfo.Vertical = (TelemetryUtilities.MS2ToGee(accellVector5.Y));

                // The four wheels sit wheelStride bytes apart, with wheel speed 16 bytes after
                // suspension. Worked case: rear-right suspension is at 9856 + 3 × 2752 = 18112,
                // and its wheel speed is at 18128.
                double suspensionScale = 1;
                int wheelStride = 2752;
                int suspensionOffset = 9856;
                int wheelSpeedOffset = 9856 + 16;

                newInfo.SuspensionFL = ProcessMemory.GetFloat(mainResult + suspensionOffset, false) * suspensionScale;
                newInfo.SuspensionFR = ProcessMemory.GetFloat(mainResult + suspensionOffset + wheelStride, false) * suspensionScale;
                newInfo.SuspensionRL = ProcessMemory.GetFloat(mainResult + suspensionOffset + wheelStride * 2, false) * suspensionScale;
                newInfo.SuspensionRR = ProcessMemory.GetFloat(mainResult + suspensionOffset + wheelStride * 3, false) * suspensionScale;
                newInfo.WheelSpeedFL = ProcessMemory.GetFloat(mainResult + wheelSpeedOffset, false);
                newInfo.WheelSpeedFR = ProcessMemory.GetFloat(mainResult + wheelSpeedOffset + wheelStride, false);
                newInfo.WheelSpeedRL = ProcessMemory.GetFloat(mainResult + wheelSpeedOffset + wheelStride * 2, false);
                newInfo.WheelSpeedRR = ProcessMemory.GetFloat(mainResult + wheelSpeedOffset + wheelStride * 3, false);

                newInfo.Steering = ProcessMemory.GetFloat(mainResult + 6640, false);
                newInfo.Throttle = ProcessMemory.GetFloat(mainResult + 6632, false);
                newInfo.Brake = ProcessMemory.GetFloat(mainResult + 6636, false);
                newInfo.RPM = ProcessMemory.GetFloat(mainResult + 1808, false) * 10;
                newInfo.Speed = ProcessMemory.GetFloat(mainResult + 4232, false) / 10;

                byte GearTemp5 = ProcessMemory.GetByte(mainResult + 4228);
                if (GearTemp5 > 0)
                  GearTemp5 = (byte)(GearTemp5 + 1);
                newInfo.Gear = GearTemp5;
                break;
              // Forza6 and Forza7 share one layout and offsets. Only this path also fills
              // position, scaled by 0.1 with its axes reordered.
              case GameVersion.Forza6:
              case GameVersion.Forza7:
                carInfo = ProcessMemory.Get<RTCarInfo>(mainResult);

                ProcessMath.Vector3f accelerations7 = ProcessMemory.Get<ProcessMath.Vector3f>(mainResult + 4624);

                Vector3D accellVector7 = new Vector3D();
                accellVector7.X = carInfo.m11 * accelerations7.X + carInfo.m12 * accelerations7.Y + carInfo.m13 * accelerations7.Z;
                accellVector7.Y = carInfo.m21 * accelerations7.X + carInfo.m22 * accelerations7.Y + carInfo.m23 * accelerations7.Z;
                accellVector7.Z = carInfo.m31 * accelerations7.X + carInfo.m32 * accelerations7.Y + carInfo.m33 * accelerations7.Z;

                newInfo.Yaw = -Math.Atan2(carInfo.m11, carInfo.m13);
                newInfo.Roll = -Math.Atan2(carInfo.m12, Math.Sqrt(carInfo.m11 * carInfo.m11 + carInfo.m13 * carInfo.m13));
                newInfo.Pitch = Math.Atan2(carInfo.m32, Math.Sqrt(carInfo.m31 * carInfo.m31 + carInfo.m33 * carInfo.m33));

                // The X, Y and Z stored values go to output Y, Z and X.
                newInfo.PositionY = carInfo.mPosX * 0.1;
                newInfo.PositionZ = carInfo.mPosY * 0.1;
                newInfo.PositionX = carInfo.mPosZ * 0.1;

                newInfo.SpinY = -carInfo.mSpnX;
                newInfo.SpinZ = -carInfo.mSpnY;
                newInfo.SpinX = carInfo.mSpnZ;

                newInfo.VelocityY = carInfo.mSpdX;
                newInfo.VelocityZ = carInfo.mSpdY;
                newInfo.VelocityX = carInfo.mSpdZ;

                Vector3D speed = new Vector3D();
                speed.X = carInfo.m11 * carInfo.mSpdX + carInfo.m12 * carInfo.mSpdY + carInfo.m13 * carInfo.mSpdZ;
                speed.Y = carInfo.m21 * carInfo.mSpdX + carInfo.m22 * carInfo.mSpdY + carInfo.m23 * carInfo.mSpdZ;
                speed.Z = carInfo.m31 * carInfo.mSpdX + carInfo.m32 * carInfo.mSpdY + carInfo.m33 * carInfo.mSpdZ;

                newInfo.Lateral = -TelemetryUtilities.MS2ToGee(accellVector7.X);
                newInfo.Longitudinal = (TelemetryUtilities.MS2ToGee(accellVector7.Z));
                newInfo.Vertical = (TelemetryUtilities.MS2ToGee(accellVector7.Y));

                newInfo.Steering = ProcessMemory.GetFloat(mainResult + 5936, false);
                newInfo.Throttle = ProcessMemory.GetFloat(mainResult + 5980, false);
                newInfo.Brake = ProcessMemory.GetFloat(mainResult + 5984, false);
                newInfo.RPM = ProcessMemory.GetFloat(mainResult + 1432, false) * 10;

                byte GearTemp7 = ProcessMemory.GetByte(mainResult + 3833);
                if (GearTemp7 > 0)
                  GearTemp7 = (byte)(GearTemp7 + 1);
                newInfo.Gear = GearTemp7;
                break;
            }

            // In memory mode, an engine below 200 RPM always counts as off-track, whatever the
            // checks above decided.
            if (newInfo.RPM < 200) {
              newInfo.IsOnTrack = false;
            }
          } catch (Exception ex) {
            strInfo += "Exception: " + ex.Message + Environment.NewLine;
            newInfo.IsOnTrack = false;
          }
        } else {
          strInfo += "Process: Not Found" + Environment.NewLine;

          // The process is searched again at most about once per second while it is missing.
          if (findWatch.Elapsed.TotalSeconds > 1) {
            ProcessMemory.Find(_module.ProcessName);
            findWatch.Restart();
          }

          // Losing the process drops the lock, so the pattern search runs again once the game
          // reappears.
          pointerLocked = false;
          newInfo.IsOnTrack = false;
        }

        if (Options != null) {
          Options.UpdateData(strInfo);
        }
      }
    }

    /// <summary>
    /// Callers should use this rather than PollData: it runs one tick and then publishes a new
    /// TelemetryInfo built from newInfo as Info. Info only changes here, even on ticks where
    /// PollData returned early.
    /// </summary>
    public void Poll() {
      PollData();

      info = new TelemetryInfo(newInfo);
    }
  }
}
