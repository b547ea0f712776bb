/*
 * Reads vehicle telemetry out of another running process's memory and turns it into TelemetryInfo
 * values. StartUp looks up the process by name. Each Poll then calls PollData to fill newInfo and
 * afterwards publishes a new TelemetryInfo built from it as Info. PollData first tries two byte
 * signatures in turn to lock a base pointer and pick a layout. On later polls it follows that
 * layout's pointer chain, re-resolved at most every five seconds, to read pose, velocity,
 * acceleration, wheels, suspension and driver inputs. A status string is built along the way and
 * passed to Options when one has been set.
 */
using PlatformCommon;
using PlatformCommon.Interface;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Media.Media3D;
using PlatformCommon.ProcessMemory;

namespace Cyberpunk2077 {
    /// <summary>
    /// Keeps two records: newInfo is written field by field during PollData, and info is replaced
    /// only after a PollData call has returned.
    /// </summary>
    public class Telemetry {

        /// <summary>
        /// Names the memory layout matched by the signature scan; while Unknown, the switch in
        /// PollData matches no case.
        /// </summary>
        private enum GameVersion {
            Unknown,
            V13,
            V20
        }

        private IModule _module;

        #region Public Fields

        public bool IsInitialized => isInitialized;

        public TelemetryInfo Info => info;

        public TelemetryInfo NewInfo => newInfo;

        #endregion Public Fields

        #region Private Fields

        private bool isInitialized = false;
        /// <summary>
        /// False makes the next PollData scan for a signature instead of reading data. It is reset
        /// by StartUp and whenever the process is not running, so a restarted process is scanned
        /// again.
        /// </summary>
        private bool pointerLocked = false;
        /// <summary>
        /// Absolute address computed from the signature match; both pointer chains start from it.
        /// </summary>
        private long mainPointer = 0;
        private long timePointer = 0;
        /// <summary>
        /// Used only by the V20 layout: the base that the session time is read from, re-resolved
        /// together with mainResult.
        /// </summary>
        private long timeResult = 0;
        /// <summary>
        /// Root of the chain to the current vehicle. It stays zero until the first five-second
        /// refresh, and zero makes PollData report not on track.
        /// </summary>
        private long mainResult = 0;
        private long gearResult = 0;
        private TelemetryInfo info;
        private TelemetryInfo newInfo;
        /// <summary>
        /// Limits process lookups to about once a second while the process is missing.
        /// </summary>
        private Stopwatch findWatch = Stopwatch.StartNew();
        private Stopwatch intervalWatch = Stopwatch.StartNew();
        private Stopwatch packetWatch = Stopwatch.StartNew();
        /// <summary>
        /// Limits re-resolving mainResult and timeResult to once every five seconds. It starts at
        /// construction, so the first refresh comes five seconds after this object is created.
        /// </summary>
        private Stopwatch resultWatch = Stopwatch.StartNew();
        /// <summary>
        /// Measures how long the session time has stayed the same. After more than a second without
        /// change, the car is reported off track.
        /// </summary>
        private Stopwatch sessionWatch = Stopwatch.StartNew();
        private Stopwatch afterWatch = Stopwatch.StartNew();
        private Stopwatch watch;
        private List<TelemetryInfo> lastInfos = new List<TelemetryInfo>();
        /// <summary>
        /// Cached status line holding the main pointer in hex. It is rebuilt on each refresh and
        /// appended to the poll text.
        /// </summary>
        private string ptrSearch = string.Empty;

        #endregion Private Fields

        /// <summary>
        /// Set from outside by Module.GetObject; while it is null, the status text built by
        /// PollData is dropped.
        /// </summary>
        public Options Options;

        /// <summary>
        /// Creates empty info and newInfo records tagged with the module key; nothing reads the
        /// process until StartUp and Poll.
        /// </summary>
        public Telemetry(IModule module, string key) {
            _module = module;
            info = new TelemetryInfo(key);
            newInfo = new TelemetryInfo(key);
            watch = new Stopwatch();
            watch.Start();
        }

        #region StartUp and ShutDown

        /// <summary>
        /// Clears the pointer lock and looks for the process by name. Any exception from the lookup
        /// leaves the reader uninitialized. PollData checks ProcessMemory.IsRunning on every call
        /// and retries the lookup itself.
        /// </summary>
        public void StartUp() {
            try {
                pointerLocked = false;
                ProcessMemory.Find(_module.ProcessName);

                isInitialized = true;
            } catch (Exception ex) {
                isInitialized = false;
            }
        }

        /// <summary>
        /// Only clears the initialized flag; the pointer lock is reset by the next StartUp.
        /// </summary>
        public void ShutDown() {
            try {
                isInitialized = false;
            } catch (Exception ex) {
            }
        }

        #endregion StartUp and ShutDown

        #region Public Methods

        /// <summary>
        /// Set together with pointerLocked when a signature matches, and read only while
        /// pointerLocked is true.
        /// </summary>
        GameVersion curVersion = GameVersion.Unknown;

        public struct RTCarInfo {
            public ProcessMath.Matrix4x4f Matrix;
            public ProcessMath.Vector4f Unk1;
            public ProcessMath.Vector4f Unk2;
            public ProcessMath.Vector4f Unk3;
            public ProcessMath.Vector4f Velocity;
        }

        private RTCarInfo carInfo = new RTCarInfo();
        /// <summary>
        /// Velocity from the previous V20 sample that got past the session-time check. It starts at
        /// zero, so the first acceleration is the full velocity divided by dif.
        /// </summary>
        private Vector3D lastVelocity = new Vector3D();
        /// <summary>
        /// Session time from the previous poll, shared by both layouts. It gives the time step dif
        /// and detects a clock that has stopped moving.
        /// </summary>
        private double sessionTimeLast = 0;

        private double watchTimeLast = 0;

        /// <summary>
        /// Runs one sampling step. It returns early when no vehicle is found or the session time
        /// has not moved; newInfo fields not yet written then keep their previous values.
        /// </summary>
        public void PollData() {
            string poll = string.Empty;

            // Checked on every poll, so a process that closes or restarts is handled here rather
            // than in StartUp.
            if (ProcessMemory.IsRunning) {

                poll += "Process: Found" + Environment.NewLine;

                try {

                    double elapsedSinceLastPoll = watch.Elapsed.TotalSeconds - watchTimeLast;
                    watchTimeLast = watch.Elapsed.TotalSeconds;

                    poll += "Pointer Locked: " + pointerLocked.ToString() + Environment.NewLine;

                    // Until a signature is found, each poll does only the scan and reads no
                    // telemetry.
                    if (pointerLocked == false) {

                        // Version 1.3
                        var key = "48 8D 1D ? ? ? ? 48 89 74 24 38 48 8B CB 48 89 7C 24 40";
                        // Worked example: a match at 0x1000 gives addressA 0x1007. The 32-bit
                        // value at 0x1003 is added to it, so a value of 0x200 gives mainPointer
                        // 0x1207.
                        var result = ProcessMemory.FindKey(key);
                        if (result > 0) {
                            var addressA = result + 7;
                            mainPointer = addressA + ProcessMemory.GetInt(addressA - 4);
                            curVersion = GameVersion.V13;
                            pointerLocked = true;
                        } else {

                            // Version 2.0+
                            var keyb = "F3 0F 7F 0D ? ? ? ? E8 ? ? ? ? 45 33 DB 48 8D 0D";
                            // Same calculation with the end at offset 8: a match at 0x2000 reads
                            // the value at 0x2004 and adds it to 0x2008.
                            var resultb = ProcessMemory.FindKey(keyb);
                            if (resultb > 0) {
                                var addressB = resultb + 8;
                                mainPointer = addressB + ProcessMemory.GetInt(addressB - 4);
                                curVersion = GameVersion.V20;
                                pointerLocked = true;
                            }
                        }
                    } else {

                        // curVersion selects the offsets; each case runs the same sequence of
                        // steps with its own layout.
                        switch(curVersion) {

                            #region 1.3
                            case GameVersion.V13: {

                                // The chain from mainPointer is walked again only when five
                                // seconds have passed; between refreshes the cached mainResult is
                                // reused.
                                if (resultWatch.Elapsed.TotalSeconds > 5) {
                                    var baseA = ProcessMemory.GetLong(mainPointer + 0x90);
                                    var baseB = ProcessMemory.GetLong(baseA + 0x4C0);
                                    mainResult = ProcessMemory.GetLong(baseB);

                                    ptrSearch = string.Empty;
                                    ptrSearch += "Main Pointer: " + mainPointer.ToString("X") + Environment.NewLine;

                                    resultWatch.Restart();
                                }

                                var possessedCar = ProcessMemory.GetLong(mainResult + 0x138);

                                // With no chain root or no vehicle pointer, this publishes the
                                // status so far and reports not on track. Every other newInfo
                                // field keeps its last value.
                                if (mainResult == 0 || possessedCar == 0) {
                                    if (Options != null) {
                                        Options.UpdateData(poll);
                                    }
                                    newInfo.IsOnTrack = false;
                                    return;
                                }

                                poll += ptrSearch;


                                var gameInfo = ProcessMemory.GetLong(possessedCar + 0x508);
                                var carHonkComponent = ProcessMemory.GetLong(possessedCar + 0x530);

                                double sessionTime = ProcessMemory.GetFloat(gameInfo + 0x260);


                                bool isOnTrack = true;
                                // A changing session time keeps the car on track and restarts
                                // sessionWatch; an unchanged value turns it off after more than
                                // one second. For example, if the clock last moved at t=0, polls
                                // at 0.5 s and 1.2 s give true, then false.
                                if (sessionTime == sessionTimeLast) {
                                    if (sessionWatch.Elapsed.TotalSeconds > 1) {
                                        isOnTrack = false;
                                    }
                                } else {
                                    sessionWatch.Restart();
                                }
                                bool hasCarInfo = true;

                                newInfo.IsOnTrack = isOnTrack && hasCarInfo;


                                var dif = sessionTime - sessionTimeLast;
                                sessionTimeLast = sessionTime;

                                // Seconds become milliseconds, truncated toward zero: 12.3456 s
                                // gives 12345.
                                newInfo.PacketTime = (long)(sessionTime * 1000);

                                // A repeated session time ends the sample here, so IsOnTrack and
                                // PacketTime are the only fields refreshed on that poll.
                                if (dif == 0) {
                                    return;
                                }

                                var physicsInfo = ProcessMemory.GetLong(possessedCar + 0x920);
                                var vehicleCIC = ProcessMemory.GetLong(possessedCar + 0x918);
                                var velocityComponent = ProcessMemory.GetLong(possessedCar + 0x518);
                                var vehicleComponent = ProcessMemory.GetLong(possessedCar + 0x298);
                                var handlingComponent = ProcessMemory.GetLong(possessedCar + 0x8);
                                var entity = ProcessMemory.GetLong(possessedCar + 0x2A0);

                                #region Position, Rotation and Spin

                                // Rotation, position, velocity and local speed are read as packed
                                // floats straight from the entity.
                                var rot = ProcessMemory.Get<ProcessMath.Quaternionf>(entity + 0x160);
                                var pos = ProcessMemory.Get<ProcessMath.Vector3f>(entity + 0x170);
                                var vel = ProcessMemory.Get<ProcessMath.Vector3f>(entity + 0x18);
                                var localSpd = ProcessMemory.Get<ProcessMath.Vector3f>(entity + 0x24);
                                var euler = new ProcessMath.Vector3f();

                                // Angles come out in x, y, z order and are stored as pitch, roll
                                // and yaw in that order.
                                ProcessMath.quaternion2Euler(rot, ref euler, ProcessMath.RotSeq.xyzs);

                                newInfo.PositionX = pos.X;
                                newInfo.PositionY = pos.Y;
                                newInfo.PositionZ = pos.Z;
                                newInfo.Pitch = euler.X;
                                newInfo.Roll = euler.Y;
                                newInfo.Yaw = euler.Z;

                                newInfo.VelocityX = vel.X;
                                newInfo.VelocityY = vel.Y;
                                newInfo.VelocityZ = vel.Z;

                                // X and Y of the local speed are negated, while Z is kept as read.
                                newInfo.SpinX = -localSpd.X;
                                newInfo.SpinY = -localSpd.Y;
                                newInfo.SpinZ = localSpd.Z;

                                // This layout reads the acceleration vector directly from the
                                // velocity component, in world axes.
                                var acceleration = ProcessMemory.Get<ProcessMath.Vector3f>(velocityComponent + 0x50);

                                // Rotating by the inverse of the body rotation puts the vector
                                // into the car's own axes. For a car turned half around, a
                                // world-forward acceleration comes out with its sign flipped.
                                var inverseRotation = rot.ToQuaternion();
                                inverseRotation.Invert();

                                var matrix = new Matrix3D();
                                matrix.Rotate(inverseRotation);

                                var localAcceleration = matrix.Transform(acceleration.ToVector3D());

                                // Lateral is negated, while longitudinal and vertical keep their
                                // sign.
                                newInfo.Lateral = -TelemetryUtilities.MS2ToGee(localAcceleration.X);
                                newInfo.Longitudinal = TelemetryUtilities.MS2ToGee(localAcceleration.Y);
                                newInfo.Vertical = TelemetryUtilities.MS2ToGee(localAcceleration.Z);

                                #endregion Position, Rotation and Spin

                                #region Wheel Speed and Suspension

                                // The four wheel records lie wheelSize bytes apart in FL, FR, RL,
                                // RR order. For example, RR speed is at vehicleComponent + 0x698 +
                                // 3 * 0x170 = vehicleComponent + 0xAE8.
                                var wheelSize = 0x170;
                                var wheelSpeedOffset = 0x698;
                                var curWheelSpeedFL = vehicleComponent + wheelSpeedOffset;
                                var curWheelSpeedFR = vehicleComponent + wheelSpeedOffset + wheelSize;
                                var curWheelSpeedRL = vehicleComponent + wheelSpeedOffset + wheelSize * 2;
                                var curWheelSpeedRR = vehicleComponent + wheelSpeedOffset + wheelSize * 3;

                                newInfo.WheelSpeedFL = ProcessMemory.GetFloat(curWheelSpeedFL);
                                newInfo.WheelSpeedFR = ProcessMemory.GetFloat(curWheelSpeedFR);
                                newInfo.WheelSpeedRL = ProcessMemory.GetFloat(curWheelSpeedRL);
                                newInfo.WheelSpeedRR = ProcessMemory.GetFloat(curWheelSpeedRR);

                                // Suspension is shifted by 0.18 and negated: a raw 0.20 becomes
                                // -0.02, and a raw 0.10 becomes 0.08.
                                var suspensionFloatingOffset = 0.18f;
                                var suspensionOffset = 0x6DC;
                                var curSuspensionFL = vehicleComponent + suspensionOffset;
                                var curSuspensionFR = vehicleComponent + suspensionOffset + wheelSize;
                                var curSuspensionRL = vehicleComponent + suspensionOffset + wheelSize * 2;
                                var curSuspensionRR = vehicleComponent + suspensionOffset + wheelSize * 3;

                                newInfo.SuspensionFL = -(ProcessMemory.GetFloat(curSuspensionFL) - suspensionFloatingOffset);
                                newInfo.SuspensionFR = -(ProcessMemory.GetFloat(curSuspensionFR) - suspensionFloatingOffset);
                                newInfo.SuspensionRL = -(ProcessMemory.GetFloat(curSuspensionRL) - suspensionFloatingOffset);
                                newInfo.SuspensionRR = -(ProcessMemory.GetFloat(curSuspensionRR) - suspensionFloatingOffset);

                                #endregion Wheel Speed and Suspension

                                newInfo.RPM = ProcessMemory.GetFloat(physicsInfo + 0xC);



                                // The raw gear is raised by one, and then 0 and 1 are swapped: raw
                                // 0 gives 0, raw -1 gives 1, and raw 3 gives 4.
                                newInfo.Gear = ProcessMemory.GetInt(vehicleCIC + 0x1D0) + 1;

                                if (newInfo.Gear == 1) {
                                    newInfo.Gear = 0;
                                } else if (newInfo.Gear == 0) {
                                    newInfo.Gear = 1;
                                }



                                newInfo.Steering = ProcessMemory.GetFloat(handlingComponent + 0x26C);

                                newInfo.Speed = ProcessMemory.GetFloat(physicsInfo + 0x8);

                                newInfo.Throttle = ProcessMemory.GetFloat(handlingComponent + 0x258);

                                newInfo.Brake = ProcessMemory.GetFloat(handlingComponent + 0x25C);
                              
                            }
                            break;
                            #endregion

                            #region 2.0+
                            case GameVersion.V20: {

                                // Same five-second refresh, but this layout also resolves
                                // timeResult through its own chain.
                                if (resultWatch.Elapsed.TotalSeconds > 5) {
                                    var baseA = ProcessMemory.GetLong(mainPointer);
                                    var baseB = ProcessMemory.GetLong(baseA + 0x668);
                                    mainResult = ProcessMemory.GetLong(baseB);

                                    var baseTimeA = ProcessMemory.GetLong(mainPointer);
                                    var baseTimeB = ProcessMemory.GetLong(baseTimeA + 0x40);
                                    var baseTimeC = ProcessMemory.GetLong(baseTimeB + 0x38);
                                    timeResult = ProcessMemory.GetLong(baseTimeC + 0x730);

                                    ptrSearch = string.Empty;
                                    ptrSearch += "Main Pointer: " + mainPointer.ToString("X") + Environment.NewLine;

                                    resultWatch.Restart();
                                }

                                var possessedCar = ProcessMemory.GetLong(mainResult + 0xD8);

                                if (mainResult == 0 || possessedCar == 0) {
                                    if (Options != null) {
                                        Options.UpdateData(poll);
                                    }
                                    newInfo.IsOnTrack = false;
                                    return;
                                }

                                poll += ptrSearch;


                                var gameInfo = ProcessMemory.GetLong(possessedCar + 0x560);
                                var carHonkComponent = ProcessMemory.GetLong(possessedCar + 0x588);

                                // Here the session time comes from the time chain instead of from
                                // the vehicle.
                                double sessionTime = ProcessMemory.GetFloat(timeResult + 0x4C);


                                bool isOnTrack = true;
                                if (sessionTime == sessionTimeLast) {
                                    if (sessionWatch.Elapsed.TotalSeconds > 1) {
                                        isOnTrack = false;
                                    }
                                } else {
                                    sessionWatch.Restart();
                                }
                                bool hasCarInfo = true;

                                newInfo.IsOnTrack = isOnTrack && hasCarInfo;


                                var dif = sessionTime - sessionTimeLast;
                                sessionTimeLast = sessionTime;

                                newInfo.PacketTime = (long)(sessionTime * 1000);

                                if (dif == 0) {
                                    return;
                                }

                                var physicsInfo = ProcessMemory.GetLong(possessedCar + 0xBB0);
                                var vehicleCIC = ProcessMemory.GetLong(possessedCar + 0xBA8);
                                var vehicleComponent = ProcessMemory.GetLong(possessedCar + 0x2C8);
                                var handlingComponent = ProcessMemory.GetLong(possessedCar + 0x8);
                                var entity = ProcessMemory.GetLong(possessedCar + 0x8);

                                #region Position, Rotation and Spin

                                // In this layout the pose and speed vectors sit together in one
                                // block of the entity.
                                var rot = ProcessMemory.Get<ProcessMath.Quaternionf>(entity + 0x350);
                                var pos = ProcessMemory.Get<ProcessMath.Vector3f>(entity + 0x380);
                                var vel = ProcessMemory.Get<ProcessMath.Vector3f>(entity + 0x360);
                                var localSpd = ProcessMemory.Get<ProcessMath.Vector3f>(entity + 0x370);
                                var euler = new ProcessMath.Vector3f();

                                ProcessMath.quaternion2Euler(rot, ref euler, ProcessMath.RotSeq.xyzs);

                                newInfo.PositionX = pos.X;
                                newInfo.PositionY = pos.Y;
                                newInfo.PositionZ = pos.Z;
                                newInfo.Pitch = euler.X;
                                newInfo.Roll = euler.Y;
                                newInfo.Yaw = euler.Z;

                                newInfo.VelocityX = vel.X;
                                newInfo.VelocityY = vel.Y;
                                newInfo.VelocityZ = vel.Z;

                                newInfo.SpinX = -localSpd.X;
                                newInfo.SpinY = -localSpd.Y;
                                newInfo.SpinZ = localSpd.Z;

                                // The acceleration is derived from the change in velocity over the
                                // session-time step. For example, a change of 0.5 m/s over dif =
                                // 0.05 s gives 10 m/s². lastVelocity is only updated on polls that
                                // reach this line.
                                var acceleration = (vel.ToVector3D() - lastVelocity) / dif;
                                lastVelocity = vel.ToVector3D();

                                var inverseRotation = rot.ToQuaternion();
                                inverseRotation.Invert();

                                var matrix = new Matrix3D();
                                matrix.Rotate(inverseRotation);

                                // The acceleration from velocity differences is rotated into car
                                // axes the same way as in the V13 case.
                                var localAcceleration = matrix.Transform(acceleration);

                                newInfo.Lateral = -TelemetryUtilities.MS2ToGee(localAcceleration.X);
                                newInfo.Longitudinal = TelemetryUtilities.MS2ToGee(localAcceleration.Y);
                                newInfo.Vertical = TelemetryUtilities.MS2ToGee(localAcceleration.Z);

                                #endregion Position, Rotation and Spin

                                #region Wheel Speed and Suspension

                                // Wheel records are 0x190 bytes apart here, so RR speed is at
                                // vehicleComponent + 0x6C4 + 0x4B0 = vehicleComponent + 0xB74.
                                var wheelSize = 0x190;
                                var wheelSpeedOffset = 0x6C4;
                                var curWheelSpeedFL = vehicleComponent + wheelSpeedOffset;
                                var curWheelSpeedFR = vehicleComponent + wheelSpeedOffset + wheelSize;
                                var curWheelSpeedRL = vehicleComponent + wheelSpeedOffset + wheelSize * 2;
                                var curWheelSpeedRR = vehicleComponent + wheelSpeedOffset + wheelSize * 3;

                                newInfo.WheelSpeedFL = ProcessMemory.GetFloat(curWheelSpeedFL);
                                newInfo.WheelSpeedFR = ProcessMemory.GetFloat(curWheelSpeedFR);
                                newInfo.WheelSpeedRL = ProcessMemory.GetFloat(curWheelSpeedRL);
                                newInfo.WheelSpeedRR = ProcessMemory.GetFloat(curWheelSpeedRR);

                                var suspensionFloatingOffset = 0.18f;
                                var suspensionOffset = 0x700;
                                var curSuspensionFL = vehicleComponent + suspensionOffset;
                                var curSuspensionFR = vehicleComponent + suspensionOffset + wheelSize;
                                var curSuspensionRL = vehicleComponent + suspensionOffset + wheelSize * 2;
                                var curSuspensionRR = vehicleComponent + suspensionOffset + wheelSize * 3;

                                newInfo.SuspensionFL = -(ProcessMemory.GetFloat(curSuspensionFL) - suspensionFloatingOffset);
                                newInfo.SuspensionFR = -(ProcessMemory.GetFloat(curSuspensionFR) - suspensionFloatingOffset);
                                newInfo.SuspensionRL = -(ProcessMemory.GetFloat(curSuspensionRL) - suspensionFloatingOffset);
                                newInfo.SuspensionRR = -(ProcessMemory.GetFloat(curSuspensionRR) - suspensionFloatingOffset);

                                #endregion Wheel Speed and Suspension

                                newInfo.RPM = ProcessMemory.GetFloat(physicsInfo + 0x3C);

                                // Same gear remapping as in the V13 case.
                                newInfo.Gear = ProcessMemory.GetInt(vehicleCIC + 0x1C4) + 1;

                                if (newInfo.Gear == 1) {
                                    newInfo.Gear = 0;
                                } else if (newInfo.Gear == 0) {
                                    newInfo.Gear = 1;
                                }

                                newInfo.Steering = ProcessMemory.GetFloat(handlingComponent + 0x280);

                                // The stored value is divided by 20 before use: a raw 400 gives a
                                // speed of 20.
                                newInfo.Speed = ProcessMemory.GetFloat(physicsInfo + 0x1C) / 20;

                                newInfo.Throttle = ProcessMemory.GetFloat(handlingComponent + 0x26C);

                                newInfo.Brake = ProcessMemory.GetFloat(handlingComponent + 0x270);
                            }
                            break;
                                #endregion
                        }
                    }
                } catch (Exception ex) {
                    // Any exception clears newInfo entirely and marks it off track. pointerLocked
                    // stays set, so the next poll retries the same chain.
                    newInfo.Reset();
                    newInfo.IsOnTrack = false;
                }
            } else {

                poll += "Process: Not Found" + Environment.NewLine;

                // While the process is missing, a new lookup is tried at most once a second. The
                // lock is dropped so the signature is searched again once the process is back.
                if (findWatch.Elapsed.TotalSeconds > 1) {
                    ProcessMemory.Find(_module.ProcessName);
                    findWatch.Restart();
                }

                pointerLocked = false;

                newInfo.Reset();
                newInfo.IsOnTrack = false;

            }


            // Publishes the status text for the paths that reach the end of PollData.
            if (Options != null) {
                Options.UpdateData(poll);
            }

        }

        /// <summary>
        /// Replaces info with a new record built from newInfo after every PollData, including calls
        /// that returned early, so Info follows the latest newInfo.
        /// </summary>
        public void Poll() {
            PollData();

            info = new TelemetryInfo(newInfo);
        }

        #endregion Public Methods
    }

}
