/*
 * Reads Daytona USA car state out of a running emulator's memory and turns it into a
 * TelemetryInfo. Poll runs PollData at most once every 10 ms and then rebuilds Info from NewInfo.
 * PollData first finds the process, then gets a base pointer by a byte-pattern scan and refreshes
 * the car data address from it every five seconds. It then reads orientation, position, velocity,
 * forces and inputs at fixed offsets from that address. History fields carry position, velocity
 * and speed between calls so differences over the game-time step can be taken.
 */
using PlatformCommon;
using PlatformCommon.ProcessMemory;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Media.Media3D;

namespace Model2 {
    public class Telemetry {
        public Options Options;
        #region Variables

        private PlatformCommon.Interface.IModule _module;
        private bool isInitialized;
        private bool patched;
        /// <summary>
        /// Set once the pattern scan has yielded dataPointer. It is cleared on StartUp and whenever
        /// the process is not running, which forces a new scan.
        /// </summary>
        private bool pointerLocked;

        /// <summary>
        /// Value read from the end of the pattern match; the car data base is reached from it by
        /// two further reads.
        /// </summary>
        private long dataPointer;
        private long physPointer;

        private long resultTime;
        private long resultPhys;
        /// <summary>
        /// Base that every game offset below is added to. Zero means not yet resolved, and PollData
        /// returns early while it stays zero.
        /// </summary>
        private long resultData;
        private long resultSpd;
        private long resultWheel;

        Stopwatch watch;
        private TelemetryInfo info;
        private TelemetryInfo newInfo;

        /// <summary>
        /// Previous derived velocity, position and raw speed, kept between PollData calls for
        /// finite differences over deltaSeconds.
        /// </summary>
        private Vector3D lastSpd;
        private Vector3D lastPos;
        private float lastLonSpd;

        /// <summary>
        /// Limits process searches while the emulator is absent to one per second.
        /// </summary>
        Stopwatch findWatch = Stopwatch.StartNew();

        public bool IsInitialized {
            get { return isInitialized; }
        }

        public TelemetryInfo Info {
            get { return info; }
        }

        public TelemetryInfo NewInfo {
            get { return newInfo; }
        }

        RTCarInfo carInfo;

        Stopwatch intervalWatch = Stopwatch.StartNew();
        Stopwatch packetWatch = Stopwatch.StartNew();
        /// <summary>
        /// Times the five-second refresh of resultData. It runs from construction, so the first
        /// refresh after a lock comes once five seconds have passed since then or since its last
        /// restart.
        /// </summary>
        Stopwatch resultWatch = Stopwatch.StartNew();
        /// <summary>
        /// Measures how long the game timer has stayed unchanged.
        /// </summary>
        Stopwatch sessionWatch = Stopwatch.StartNew();
        
        Stopwatch afterWatch = Stopwatch.StartNew();

        /// <summary>
        /// Game time from the previous read, in seconds. It is used both to spot a stalled clock
        /// and as the start point of deltaSeconds.
        /// </summary>
        double sessionTimeLast;
        List<TelemetryInfo> lastInfo = new List<TelemetryInfo>();
        double watchTimeLast = 0;
        #endregion

        #region Process

        public Telemetry(PlatformCommon.Interface.IModule module, string key) {
            this._module = module;
            info = new TelemetryInfo(key);
            newInfo = new TelemetryInfo(key);
            watch = new Stopwatch();
            watch.Start();
        }

        /// <summary>
        /// Lock state is cleared before searching so a restarted emulator gets a new scan. If Find
        /// throws, the telemetry stays uninitialized.
        /// </summary>
        public void StartUp() {
            try {
                patched = false;
                pointerLocked = false;
                ProcessMemory.Find(_module.ProcessName);
                isInitialized = true;
            } catch (Exception ex) {
                isInitialized = false;
            }
        }

        public void ShutDown() {
            try {
                isInitialized = false;
            } catch (Exception ex) {
            }
        }

        string ptrSearch = String.Empty;

        private double degreesPerRadian = 180.0d / Math.PI;

        public struct RTCarInfo {
            public ProcessMath.Quaternionf Quat;
            public ProcessMath.Vector4f Pos;
            public ProcessMath.Vector4f Unk1;
            public ProcessMath.Vector4f Unk2;
            public ProcessMath.Vector4f Vel;
            public ProcessMath.Vector4f Spn;
        }

        private RumbleGenerator rumble = new RumbleGenerator();

        /// <summary>
        /// Builds a status string as it goes and hands it to Options on every exit path, including
        /// each early return.
        /// </summary>
        public void PollData() {
            string str = String.Empty;

            if (ProcessMemory.IsRunning) {
                str += "Process: Found" + Environment.NewLine;
                try {
                    double watchTime = (watch.Elapsed.TotalSeconds - watchTimeLast);
                    watchTimeLast = watch.Elapsed.TotalSeconds;

                    str += "Pointer Locked: " + pointerLocked.ToString() + Environment.NewLine;

                    if (!pointerLocked) {

                        // The last four bytes are wildcards, and the 32-bit value found there
                        // becomes dataPointer.
                        string key = "C1 EE 10 81 C6 00 00 01 00 C1 E6 04 03 35 ? ? ? ?";
                        long ptr = ProcessMemory.FindKey(key, -1, -1, -1);
                        if (ptr > 0) {
                            dataPointer = ProcessMemory.GetInt(ptr + ProcessMemory.HexLen(key) - 4);
                            pointerLocked = true;
                            // drops a base read from an earlier process; the next refresh reads it anew
                            resultData = 0;
                        }
                    } else {
                        // Re-resolves the chain every five seconds: read the address stored at
                        // dataPointer, then read the value at that address plus 0x500. A moved
                        // block is picked up this way without a rescan.
                        if (resultWatch.Elapsed.TotalSeconds > 5) {
                            long carPtr = ProcessMemory.GetLong(dataPointer);
                            resultData = ProcessMemory.GetLong(carPtr + 0x500);
                            ptrSearch = String.Empty;
                            ptrSearch += "Main Pointer: " + resultData.ToString("X") + Environment.NewLine;

                            resultWatch.Restart();
                        }
                        str += ptrSearch;
                        // Nothing below is read until the chain resolves to a nonzero base.
                        if (resultData == 0) {
                            if (Options != null) {
                                Options.UpdateData(str);
                            }
                            return;
                        }

                        // Reads go on only while the emulator window is titled Daytona USA, the
                        // single game listed in the module description.
                        if (!ProcessMemory.Process.MainWindowTitle.Equals("Daytona USA")) {
                            if (Options != null) {
                                Options.UpdateData(str);
                            }
                            return;
                        }

                        long timerAddress = resultData + 0x005010CC;
                        double timerRaw = ProcessMemory.GetUInt(timerAddress);
                        // The raw counter divided by 64 gives seconds. For example, a raw 6400
                        // gives 100 s and a PacketTime of 100000 ms.
                        double time = timerRaw / 64;

                        bool onTrackClock = true;
                        bool onTrackMenu = ProcessMemory.GetInt16(resultData + 0x00505224) > 0;
                        bool onTrackStart = ProcessMemory.GetInt16(resultData + 0x0050521E) > 1;

                        // A timer that has not moved for over a second counts as off track, and
                        // NewInfo is then reset below.
                        if (time == sessionTimeLast) {
                            if (sessionWatch.Elapsed.TotalSeconds > 1) {
                                onTrackClock = false;
                            }
                        } else {
                            sessionWatch.Restart();
                        }

                        bool onTrackSpeed = true;

                        newInfo.IsOnTrack = onTrackClock && onTrackSpeed && !onTrackMenu && !onTrackStart;

                        double deltaSeconds = time - sessionTimeLast;
                        sessionTimeLast = time;

                        newInfo.PacketTime = (long)(time * 1000);
                        if (!onTrackClock) {
                            newInfo.Reset();
                        }

                        // An unchanged time means no new frame. Returning here also keeps the
                        // later divisions by deltaSeconds from dividing by zero.
                        if (deltaSeconds == 0) {
                            if (Options != null) {
                                Options.UpdateData(str);
                            }
                            return;
                        }

                        // Scales a signed 16-bit angle to radians. For example, raw 16384 gives
                        // about 1.571 and raw -32768 about -3.142.
                        double toRad = 0.0000958767251683032603403656334;

                        var pitchRaw = ProcessMemory.GetInt16(resultData + 0x005051CC);
                        newInfo.Pitch = pitchRaw * toRad;

                        var bankRaw = ProcessMemory.GetInt16(resultData + 0x005051D0);
                        newInfo.Roll = bankRaw * toRad;

                        var yawRaw = ProcessMemory.GetInt16(resultData + 0x005051D8);
                        newInfo.Yaw = yawRaw * toRad;


                        var position = ProcessMemory.Get<ProcessMath.Vector3f>(resultData + 0x0050519C);

                        // Game Z and Y are swapped into the output's Y and Z.
                        newInfo.PositionX = position.X;
                        newInfo.PositionY = position.Z;
                        newInfo.PositionZ = position.Y;


                        // Velocity from the position change over the game-time step. It feeds only
                        // the acceleration below.
                        Vector3D derivedVelocity = (position.ToVector3D() - lastPos) / deltaSeconds;
                        lastPos = position.ToVector3D();

                        // Velocity and Speed are raw values times 64, so a raw 1.5 becomes 96.
                        double velocityScale = 64;
                        var velocity3f = ProcessMemory.Get<ProcessMath.Vector3f>(resultData + 0x00505228);
                        newInfo.VelocityX = velocity3f.X * velocityScale;
                        newInfo.VelocityY = velocity3f.Z * velocityScale;
                        newInfo.VelocityZ = velocity3f.Y * velocityScale;

                        // The second difference of position gives acceleration, and its Y
                        // component becomes Vertical.
                        Vector3D derivedAcceleration = (derivedVelocity - lastSpd) / deltaSeconds;
                        lastSpd = derivedVelocity;

                        Transform3DGroup group = new Transform3DGroup();
                        group.Children.Clear();
                        group.Children.Add(new TranslateTransform3D(derivedAcceleration));
                        // Not read afterwards; only derivedAcceleration feeds the vertical force.
                        group.Children.Add(new MatrixTransform3D(CalculateRotationMatrix(pitchRaw, yawRaw, bankRaw)));

                        double rumbleScale = 0.5;
                        sbyte engineSpeed = ProcessMemory.GetSByte(0x0057285B);
                        // Only values 80 to 87 start rumble. The frequency argument runs from 12.5
                        // at 80 to 100 at 87; for example, 83 gives 0.5 × 100 = 50.
                        if (engineSpeed > 79 && engineSpeed < 88) {
                            double rumbleDuration = 100;
                            double rumbleFrequency = (engineSpeed - 79) / 8d;
                            rumble.StartLow(rumbleDuration, rumbleFrequency * 100);
                        }

                        double wheelSpinRL = ProcessMemory.GetFloat(resultData + 0x005052EC, false);
                        double wheelSpinRR = ProcessMemory.GetFloat(resultData + 0x005052F0, false);
                        double lateralRaw = ProcessMemory.GetFloat(resultData + 0x005052F4, false);
                        double longitudinalRaw = ProcessMemory.GetFloat(resultData + 0x005051BC, false);
                        float speedRaw = ProcessMemory.GetFloat(resultData + 0x005051B4, false);

                        double deceleration = (lastLonSpd - speedRaw) / deltaSeconds;
                        lastLonSpd = speedRaw;
                        
                        // Raw lateral is scaled by 0.005 before the conversion to g.
                        newInfo.Lateral = TelemetryUtilities.MS2ToGee(lateralRaw * 0.005);
                        // Longitudinal is the negated g value of raw × -3000, plus the rumble
                        // generator's output at half strength.
                        newInfo.Longitudinal = -TelemetryUtilities.MS2ToGee((longitudinalRaw * -3000)) + (rumble.Process(-1) * rumbleScale);
                        newInfo.Vertical = TelemetryUtilities.MS2ToGee(derivedAcceleration.Y);

                        double suspScale = 4;
                        // Signed 16-bit travel is scaled so that 32767 maps to 1.0. Rear-left
                        // takes half the difference of the two and rear-right half their negated
                        // sum, each times 4, so both at 0.5 give 0 and -2.
                        double suspensionRawRL = ProcessMemory.GetInt16(resultData + 0x005051D2) * 0.00003051850947599719;
                        double suspensionRawRR = ProcessMemory.GetInt16(resultData + 0x005051D6) * 0.00003051850947599719;
                        newInfo.SuspensionRL = (-suspensionRawRL + suspensionRawRR) / 2.0 * suspScale;
                        newInfo.SuspensionRR = (-suspensionRawRL + -suspensionRawRR) / 2.0 * suspScale;

                        newInfo.RPM = ProcessMemory.GetInt(resultData + 0x005052D8);
                        // The raw gear index is shifted by 2, so raw 0 is reported as gear 2.
                        newInfo.Gear = ProcessMemory.GetInt(resultData + 0x005052CC) + 2;
                        newInfo.Speed = ProcessMemory.GetFloat(resultData + 0x005051B4, false) * velocityScale;

                        // Pedal raw values map 255 to 1.0, and steering maps 32767 to 1.0.
                        newInfo.Throttle = ProcessMemory.GetInt(resultData + 0x00505238) * 0.003921568627450980392156862745098;
                        newInfo.Brake = ProcessMemory.GetInt(resultData + 0x00505234) * 0.003921568627450980392156862745098;
                        newInfo.Steering = ProcessMemory.GetInt(resultData + 0x0050523C) * 0.00003051850947599719;
                    }
                    
                } catch (Exception ex) {
                    // Any read failure clears the data and marks the car off track for this poll.
                    // The pointer lock is kept.
                    newInfo.Reset();
                    newInfo.IsOnTrack = false;
                }

            } else {
                str += "Process: Not Found" + Environment.NewLine;

                // Searches again at most once per second. The pointer lock is dropped so the
                // pattern is scanned afresh in a new process.
                if (findWatch.Elapsed.TotalSeconds > 1) {
                    ProcessMemory.Find(_module.ProcessName);
                    findWatch.Restart();
                }
                patched = false;
                pointerLocked = false;
                newInfo.IsOnTrack = false;
            }

            if (Options != null) {
                Options.UpdateData(str);
            }
        }

        /// <summary>
        /// Info is rebuilt from NewInfo on every call, even when PollData is skipped by the 10 ms
        /// gate.
        /// </summary>
        public void Poll() {
            if (afterWatch.Elapsed.TotalMilliseconds >= 10) {
                PollData();
                afterWatch.Restart();
            }

            info = new TelemetryInfo(newInfo);
        }
        #endregion

        /// <summary>
        /// Composes a rotation about X, then rotations about Y and Z, each axis first carried
        /// through the matrix built so far. Later axes therefore follow the earlier turns.
        /// </summary>
        private Matrix3D CalculateRotationMatrix(double x, double y, double z) {
            var matrix = new Matrix3D();
            matrix.Rotate(new Quaternion(new Vector3D(1, 0, 0), x));
            matrix.Rotate(new Quaternion(new Vector3D(0, 1, 0) * matrix, y));
            matrix.Rotate(new Quaternion(new Vector3D(0, 0, 1) * matrix, z));
            return matrix;
        }
    }
}
