/*
 * Reads a vehicle's live state from the memory of a running RIDE 4 or RIDE 5 process, chosen by
 * executable name, and fills a TelemetryInfo snapshot for the host. StartUp searches for the
 * process. Poll runs PollData at most once per 10 ms. PollData finds a base address by byte
 * pattern once, walks version-specific pointer chains from it every five seconds, and on each call
 * reads orientation, position, velocity, force, spin and engine values through the cached
 * addresses. PollData writes only to newInfo, and Poll rebuilds info from it on every call. Debug
 * text describing each step goes to Options when one has been set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using PlatformCommon;
using PlatformCommon.Interface;
using PlatformCommon.ProcessMemory;
using Phys = PlatformCommon.TelemetryUtilities;

namespace RIDE
{
    public class Telemetry
    {
        /// <summary>
        /// Becomes true only when ProcessMemory.Find in StartUp returns without throwing; ShutDown
        /// sets it back to false.
        /// </summary>
        private bool isInitialized = false;
        /// <summary>
        /// Set once the pattern scan has produced pointer. StartUp clears it, and so does any
        /// PollData call that finds no running process, which forces a fresh scan.
        /// </summary>
        private bool pointerLocked = false;

        private IModule _module;

        /// <summary>
        /// Absolute address computed from the pattern match. Every pointer chain starts by reading
        /// 8 bytes here.
        /// </summary>
        private long pointer = 0x00;
        private long result = 0x00;

        /// <summary>
        /// These chain results are cached between walks and stay zero until the first walk. Because
        /// resultWatch starts when the object is built, the first walk waits until more than five
        /// seconds after construction, and until then PollData reports off track.
        /// </summary>
        private long physPointer = 0x00;
        private long physPointer2 = 0x00;
        private long controlPointer = 0x00;
        private long timePointer = 0x00;
        private long enginePointer = 0x00;
        /// <summary>
        /// RIDE 5 only. Index 0 is read from offset 0x8 and feeds the rear wheels; index 1 is read
        /// from 0x10 and feeds the front wheels.
        /// </summary>
        private long[] wheelPointer = new long[2] { 0x00, 0x00 };

        private System.Windows.Media.Media3D.Vector3D velocityLast = new System.Windows.Media.Media3D.Vector3D();

        public bool IsInitialized { get { return isInitialized; } }

        public enum GameVersion
        {
            None,
            RIDE4,
            RIDE5
        }

        Stopwatch watch;
        /// <summary>
        /// Limits the process search to once per second while no process is running.
        /// </summary>
        Stopwatch findWatch = Stopwatch.StartNew();
        Stopwatch intervalWatch = Stopwatch.StartNew();
        Stopwatch packetWatch = Stopwatch.StartNew();
        /// <summary>
        /// Times the five-second gap between pointer chain walks.
        /// </summary>
        Stopwatch resultWatch = Stopwatch.StartNew();
        /// <summary>
        /// Measures how long the session time has stayed unchanged, which decides IsOnTrack.
        /// </summary>
        Stopwatch sessionWatch = Stopwatch.StartNew();
        /// <summary>
        /// Enforces the minimum 10 ms gap between PollData calls in Poll.
        /// </summary>
        Stopwatch afterWatch = Stopwatch.StartNew();

        /// <summary>
        /// PollData writes to newInfo while it is being filled; info is what Poll rebuilds from it
        /// for readers.
        /// </summary>
        TelemetryInfo info;
        TelemetryInfo newInfo;

        public TelemetryInfo Info { get { return info; } }
        public TelemetryInfo NewInfo { get { return newInfo; } }

        private List<TelemetryInfo> lastInfos = new List<TelemetryInfo>();

        public Options Options;

        /// <summary>
        /// Changes only when the executable name matches one of the two cases in PollData, so an
        /// unmatched name keeps the previous value. With None, the locked branch reads nothing.
        /// </summary>
        private GameVersion mGameVersion = GameVersion.None;

        public Telemetry(IModule module, string key)
        {
            _module = module;

            info = new TelemetryInfo(key);
            newInfo = new TelemetryInfo(key);

            watch = new Stopwatch();
            watch.Start();
        }

        /// <summary>
        /// Clearing the lock makes the next PollData scan the pattern again. isInitialized records
        /// whether Find threw, not whether a process was found.
        /// </summary>
        public void StartUp()
        {
            try
            {
                pointerLocked = false;

                ProcessMemory.Find(_module.ProcessName);

                isInitialized = true;
            }
            catch (Exception)
            {
                isInitialized = false;
            }
        }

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
        /// Sequential layout makes the fields map, in the order declared, onto the bytes read at
        /// physPointer + 0x90. Reordering or resizing a field shifts every field after it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RTCarInfo
        {
            public ProcessMath.Quaternionf Quat;
            public ProcessMath.Vector4f Pos;
            public ProcessMath.Vector4f Unk1;
            public ProcessMath.Vector4f Unk2;
            public ProcessMath.Vector4f Velocity;
            public ProcessMath.Vector4f Spin;
        };

        RTCarInfo carInfo = new RTCarInfo();

        /// <summary>
        /// Text dump of the last chain walk. It is appended to the debug text on every call,
        /// including calls between walks.
        /// </summary>
        private string ptrSearch = string.Empty;

        /// <summary>
        /// Session time from the previous call, compared with the current one to detect when the
        /// value stops changing.
        /// </summary>
        private double sessionTimeLast = 0;

        /// <summary>
        /// Debug text builds up through the method and reaches Options either at an early return or
        /// at the end.
        /// </summary>
        public void PollData()
        {
            string debugText = string.Empty;

            if (ProcessMemory.IsRunning)
            {
                //Determine game version
                string exe = ProcessMemory.ProcessFileName;

                // The cases are lower-case names with no extension, so a match depends on
                // ProcessFileName having that form.
                switch (exe)
                {
                    case "ride4-win64-shipping":
                        mGameVersion = GameVersion.RIDE4;
                        break;
                    case "ride5-win64-shipping":
                        mGameVersion = GameVersion.RIDE5;
                        break;
                }

                debugText += "Process: Found" + Environment.NewLine;

                try
                {
                    watch.Restart();

                    debugText += "Game Version: " + mGameVersion.ToString() + Environment.NewLine;
                    debugText += "Pointer Locked: " + pointerLocked.ToString() + Environment.NewLine;

                    // The scan runs only until it succeeds. While it finds nothing, no telemetry
                    // is read and the scan repeats on the next call.
                    if (!pointerLocked)
                    {
                        //Get the pointer address
                        string pattern = "48 89 3D ? ? ? ? C7 05 ? ? ? ? 00 00 B4 42 89 05";

                        // A result of zero or below is treated as no match.
                        long pAddress = ProcessMemory.FindKey(pattern, -1, -1, -1);

                        if ( pAddress > 0 )
                        {
                            // The address just past the first 7 matched bytes is the reference
                            // point, and the 4-byte value just before it is a signed offset from
                            // that point. For example, a match at 0x1000 with an offset of 0x2000
                            // gives 0x1007 + 0x2000 = 0x3007.
                            long address = pAddress + 7;
                            long pOffset = ProcessMemory.GetInt(address - 4);

                            pointer = address + pOffset;

                            pointerLocked = true;

                            result = 0x00;
                        }
                    }
                    else
                    {
                        switch (mGameVersion)
                        {
                            case GameVersion.RIDE4:
                            {
                                // Each GetLong reads an 8-byte address, and the next level adds
                                // its offset to that address. Between walks the cached results are
                                // reused, so any change in the game's objects shows up only after
                                // the next walk.
                                if (resultWatch.Elapsed.TotalSeconds > 5)
                                {
                                    long pointer0 = ProcessMemory.GetLong(pointer);
                                    long pointer1 = ProcessMemory.GetLong(pointer0 + 0x30);
                                    long pointer2 = ProcessMemory.GetLong(pointer1 + 0x928);

                                    controlPointer = ProcessMemory.GetLong(pointer2 + 0xD8);

                                    // The physics chain and the engine chain both start from the
                                    // value at pointer2 + 0xE0, and that value is read twice.
                                    long pPointer0 = ProcessMemory.GetLong(pointer2 + 0xE0);
                                    long pPointer1 = ProcessMemory.GetLong(pPointer0 + 0x9B0);
                                    long pPointer2 = ProcessMemory.GetLong(pPointer1 + 0x1E0);
                                    long pPointer3 = ProcessMemory.GetLong(pPointer2 + 0x28);

                                    physPointer = pPointer3;

                                    long pPointer3b = ProcessMemory.GetLong(pPointer0 + 0xA0);
                                    long pPointer4 = ProcessMemory.GetLong(pPointer3b + 0x738);

                                    physPointer2 = pPointer4;

                                    long pPointerz0 = ProcessMemory.GetLong(pointer2 + 0xE0);
                                    long pPointerz1 = ProcessMemory.GetLong(pPointerz0 + 0x20);
                                    long pPointerz2 = ProcessMemory.GetLong(pPointerz1 + 0x118);
                                    long pPointerz3 = ProcessMemory.GetLong(pPointerz2 + 0x990);

                                    enginePointer = pPointerz3;

                                    ptrSearch = string.Empty;
                                    ptrSearch += "Main Pointer: " + pointer.ToString("X") + Environment.NewLine;
                                    ptrSearch += "Base Level 1: " + pointer0.ToString("X") + Environment.NewLine;
                                    ptrSearch += "Base Level 2: " + pointer1.ToString("X") + Environment.NewLine;
                                    ptrSearch += "Base Level 3: " + pointer2.ToString("X") + Environment.NewLine;
                                    ptrSearch += "Phys Level 1: " + pPointer0.ToString("X") + Environment.NewLine;
                                    ptrSearch += "Phys Level 2: " + pPointer1.ToString("X") + Environment.NewLine;
                                    ptrSearch += "Phys Level 3: " + pPointer2.ToString("X") + Environment.NewLine;
                                    ptrSearch += "Phys Level 4: " + pPointer3.ToString("X") + Environment.NewLine;
                                    ptrSearch += "Engine Level 1: " + pPointerz0.ToString("X") + Environment.NewLine;
                                    ptrSearch += "Engine Level 2: " + pPointerz1.ToString("X") + Environment.NewLine;
                                    ptrSearch += "Engine Level 3: " + pPointerz2.ToString("X") + Environment.NewLine;
                                    ptrSearch += "Engine Level 4: " + pPointerz3.ToString("X") + Environment.NewLine;

                                    resultWatch.Restart();
                                }

                                debugText += ptrSearch;
                                debugText += "Result: " + result.ToString("X") + Environment.NewLine;

                                // A zero physics address means no walk has happened yet or the
                                // chain produced zero. In that case the method sends the debug
                                // text itself and returns before any telemetry read; newInfo keeps
                                // its other values.
                                if (physPointer == 0x00)
                                {
                                    newInfo.IsOnTrack = false;

                                    debugText += "OnTrack: " + newInfo.IsOnTrack.ToString() + Environment.NewLine;

                                    if (Options != null)
                                        Options.UpdateData(debugText);

                                    return;
                                }

                                newInfo.IsOnTrack = true;

                                // Session time is a float at controlPointer + 0x114.
                                double sessionTime = ProcessMemory.GetFloat(controlPointer + 0x114);

                                bool updateSession = true;

                                // If the time stays the same, for example at 12.5, for more than
                                // one second of calls, IsOnTrack becomes false. Any change
                                // restarts the timer. Because sessionTimeLast starts at 0, a first
                                // reading of 0 counts as unchanged.
                                if (sessionTime == sessionTimeLast)
                                {
                                    if (sessionWatch.Elapsed.TotalSeconds > 1)
                                        updateSession = false;
                                }
                                else
                                {
                                    sessionWatch.Restart();
                                }

                                // This overrides the true value set just above.
                                newInfo.IsOnTrack = updateSession;

                                sessionTimeLast = sessionTime;

                                // Seconds become milliseconds, so 12.5 gives 12500.
                                newInfo.PacketTime = (long)(sessionTime * 1000);

                                carInfo = ProcessMemory.Get<RTCarInfo>(physPointer + 0x90);

                                ProcessMath.Vector3f force = ProcessMemory.Get<ProcessMath.Vector3f>(physPointer2 + 0x934);
                                
                                ProcessMath.Vector3f euler = new ProcessMath.Vector3f();
                                // The orientation is turned into Euler angles in the Myxz
                                // sequence. The Y angle becomes Roll, X becomes Pitch and Z
                                // becomes Yaw, each with its sign flipped.
                                ProcessMath.quaternion2Euler(carInfo.Quat, ref euler, ProcessMath.RotSeq.Myxz);

                                newInfo.Roll = -euler.Y;
                                newInfo.Pitch = -euler.X;
                                newInfo.Yaw = -euler.Z;

                                // Raw values are divided by 100, so 2500 becomes 25.
                                newInfo.PositionX = ((double)carInfo.Pos.X) / 100;
                                newInfo.PositionY = ((double)carInfo.Pos.Y) / 100;
                                newInfo.PositionZ = ((double)carInfo.Pos.Z) / 100;

                                double convMetersPerSecond = 0.01;

                                newInfo.VelocityX = carInfo.Velocity.X * convMetersPerSecond;
                                newInfo.VelocityY = carInfo.Velocity.Y * convMetersPerSecond;
                                newInfo.VelocityZ = carInfo.Velocity.Z * convMetersPerSecond;

                                // The inverse of the vehicle's orientation rotates the force
                                // vector from world axes into the vehicle's own axes before it is
                                // converted to g.
                                System.Windows.Media.Media3D.Quaternion lQuat = carInfo.Quat.ToQuaternion();
                                lQuat.Invert();

                                System.Windows.Media.Media3D.Matrix3D lRotMat = new System.Windows.Media.Media3D.Matrix3D();
                                lRotMat.Rotate(lQuat);

                                double forceConv = 0.0001331974176010873;

                                System.Windows.Media.Media3D.Vector3D lGForce = lRotMat.Transform(force.ToVector3D() * forceConv);

                                // Lateral is the negated Y axis, longitudinal is X, and vertical
                                // is Z with 1 g subtracted.
                                newInfo.Lateral = -Phys.MS2ToGee(lGForce.Y);
                                newInfo.Longitudinal = Phys.MS2ToGee(lGForce.X);
                                newInfo.Vertical = Phys.MS2ToGee(lGForce.Z) - 1.0;

                                newInfo.SpinX = -carInfo.Spin.X;
                                newInfo.SpinY = -carInfo.Spin.Y;
                                newInfo.SpinZ = -carInfo.Spin.Z;

                                newInfo.Throttle = ProcessMemory.GetFloat(enginePointer + 0x268);
                                newInfo.Brake = ProcessMemory.GetFloat(enginePointer + 0x26C);
                                // The raw gear value is offset by one, so a raw 2 is reported as
                                // 3.
                                newInfo.Gear = ProcessMemory.GetInt(enginePointer + 0x28C) + 1;
                                newInfo.RPM = ProcessMemory.GetFloat(enginePointer + 0x27C);
                                newInfo.Speed = Phys.KMHToMS2(ProcessMemory.GetFloat(enginePointer + 0x284));
                                // ABS is a single byte turned into a double, so it ranges from 0
                                // to 255.
                                newInfo.ABS = Convert.ToDouble(ProcessMemory.GetByte(enginePointer + 0xD68));

                                break;
                            }
                            case GameVersion.RIDE5:
                            {
                                // RIDE 5 uses its own chain offsets and also collects two wheel
                                // addresses.
                                if (resultWatch.Elapsed.TotalSeconds > 5)
                                {
                                    long pointer0 = ProcessMemory.GetLong(pointer);
                                    long pointer1 = ProcessMemory.GetLong(pointer0 + 0x30);
                                    long pointer2 = ProcessMemory.GetLong(pointer1 + 0x6C8);

                                    // Here the control object is the third-level address itself;
                                    // it is not dereferenced again.
                                    controlPointer = pointer2;

                                    long xP0 = ProcessMemory.GetLong(pointer1 + 0x680);
                                    long pPointer0 = ProcessMemory.GetLong(xP0 + 0x280);
                                    long pPointer1 = ProcessMemory.GetLong(pPointer0 + 0x20);
                                    long pPointer2 = ProcessMemory.GetLong(pPointer1 + 0x28);

                                    physPointer = pPointer2;

                                    long pPointer3b = ProcessMemory.GetLong(pointer2 + 0x2B0);
                                    long pPointer4 = ProcessMemory.GetLong(pPointer3b + 0x1C8);

                                    // The force is read from the object at pPointer3b. The value
                                    // at its offset 0x1C8 (pPointer4) holds the two wheel
                                    // addresses.
                                    physPointer2 = pPointer3b;

                                    wheelPointer[0] = ProcessMemory.GetLong(pPointer4 + 0x8);
                                    wheelPointer[1] = ProcessMemory.GetLong(pPointer4 + 0x10);

                                    long pPointerz0 = ProcessMemory.GetLong(pointer2 + 0x230);
                                    long pPointerz1 = ProcessMemory.GetLong(pPointerz0 + 0x20);
                                    long pPointerz2 = ProcessMemory.GetLong(pPointerz1 + 0xB40);

                                    enginePointer = pPointerz2;

                                    ptrSearch = string.Empty;
                                    ptrSearch += "Main Pointer: " + pointer.ToString("X") + Environment.NewLine;
                                    ptrSearch += "Base Level 1: " + pointer0.ToString("X") + Environment.NewLine;
                                    ptrSearch += "Base Level 2: " + pointer1.ToString("X") + Environment.NewLine;
                                    ptrSearch += "Base Level 3: " + pointer2.ToString("X") + Environment.NewLine;
                                    ptrSearch += "Phys Level 1: " + pPointer0.ToString("X") + Environment.NewLine;
                                    ptrSearch += "Phys Level 2: " + pPointer1.ToString("X") + Environment.NewLine;
                                    ptrSearch += "Phys Level 3: " + pPointer2.ToString("X") + Environment.NewLine;
                                    ptrSearch += "Engine Level 1: " + pPointerz0.ToString("X") + Environment.NewLine;
                                    ptrSearch += "Engine Level 2: " + pPointerz1.ToString("X") + Environment.NewLine;
                                    ptrSearch += "Engine Level 3: " + pPointerz2.ToString("X") + Environment.NewLine;

                                    resultWatch.Restart();
                                }

                                debugText += ptrSearch;
                                debugText += "Result: " + result.ToString("X") + Environment.NewLine;

                                // This branch uses a zero control address, not the physics
                                // address, as the signal for off track and early return.
                                if (controlPointer == 0x00)
                                {
                                    newInfo.IsOnTrack = false;

                                    debugText += "OnTrack: " + newInfo.IsOnTrack.ToString() + Environment.NewLine;

                                    if (Options != null)
                                        Options.UpdateData(debugText);

                                    return;
                                }

                                newInfo.IsOnTrack = true;

                                // In RIDE 5 the session time is at offset 0x11C; the freeze check
                                // that follows is the same as in RIDE 4.
                                double sessionTime = ProcessMemory.GetFloat(controlPointer + 0x11C);

                                bool updateSession = true;

                                if (sessionTime == sessionTimeLast)
                                {
                                    if (sessionWatch.Elapsed.TotalSeconds > 1)
                                        updateSession = false;
                                }
                                else
                                {
                                    sessionWatch.Restart();
                                }

                                newInfo.IsOnTrack = updateSession;

                                sessionTimeLast = sessionTime;

                                newInfo.PacketTime = (long)(sessionTime * 1000);

                                carInfo = ProcessMemory.Get<RTCarInfo>(physPointer + 0x90);

                                ProcessMath.Vector3f force = ProcessMemory.Get<ProcessMath.Vector3f>(physPointer2 + 0x4CC);

                                ProcessMath.Vector3f euler = new ProcessMath.Vector3f();
                                ProcessMath.quaternion2Euler(carInfo.Quat, ref euler, ProcessMath.RotSeq.Myxz);

                                newInfo.Roll = -euler.Y;
                                newInfo.Pitch = -euler.X;
                                newInfo.Yaw = -euler.Z;

                                newInfo.PositionX = ((double)carInfo.Pos.X) / 100;
                                newInfo.PositionY = ((double)carInfo.Pos.Y) / 100;
                                newInfo.PositionZ = ((double)carInfo.Pos.Z) / 100;

                                double convMetersPerSecond = 0.01;

                                newInfo.VelocityX = carInfo.Velocity.X * convMetersPerSecond;
                                newInfo.VelocityY = carInfo.Velocity.Y * convMetersPerSecond;
                                newInfo.VelocityZ = carInfo.Velocity.Z * convMetersPerSecond;

                                System.Windows.Media.Media3D.Quaternion lQuat = carInfo.Quat.ToQuaternion();
                                lQuat.Invert();

                                System.Windows.Media.Media3D.Matrix3D lRotMat = new System.Windows.Media.Media3D.Matrix3D();
                                lRotMat.Rotate(lQuat);

                                // Axes differ from RIDE 4: lateral is the negated X axis,
                                // longitudinal is Z, and vertical is Y with no 1 g subtracted.
                                double forceConv = 1.0 / 100.0;

                                System.Windows.Media.Media3D.Vector3D lGForce = lRotMat.Transform(force.ToVector3D() * forceConv);

                                newInfo.Lateral = -Phys.MS2ToGee(lGForce.X);
                                newInfo.Longitudinal = Phys.MS2ToGee(lGForce.Z);
                                newInfo.Vertical = Phys.MS2ToGee(lGForce.Y);
                                
                                newInfo.SpinX = -carInfo.Spin.X;
                                newInfo.SpinY = -carInfo.Spin.Y;
                                newInfo.SpinZ = -carInfo.Spin.Z;

                                newInfo.Throttle = ProcessMemory.GetFloat(enginePointer + 0x298);
                                newInfo.Brake = ProcessMemory.GetFloat(enginePointer + 0x29C);
                                newInfo.Gear = ProcessMemory.GetInt(enginePointer + 0x2BC) + 1;
                                newInfo.RPM = ProcessMemory.GetFloat(enginePointer + 0x2AC);
                                newInfo.Speed = Phys.KMHToMS2(ProcessMemory.GetFloat(enginePointer + 0x2B4));
                                newInfo.ABS = Convert.ToDouble(ProcessMemory.GetByte(enginePointer + 0xD98));

                                // One value per axle is read and written to both the left and
                                // right wheel. Index 1 supplies the front axle and index 0 the
                                // rear axle.
                                newInfo.WheelSpeedFL = newInfo.WheelSpeedFR = ProcessMemory.GetFloat(wheelPointer[1] + 0x88);
                                newInfo.WheelSpeedRL = newInfo.WheelSpeedRR = ProcessMemory.GetFloat(wheelPointer[0] + 0x88);
                                
                                newInfo.SuspensionFL = newInfo.SuspensionFR = ProcessMemory.GetFloat(wheelPointer[1] + 0x98);
                                newInfo.SuspensionRL = newInfo.SuspensionRR = ProcessMemory.GetFloat(wheelPointer[0] + 0x98);

                                break;
                            }

                            // With no recognised version, nothing is read and newInfo keeps its
                            // earlier values.
                            default:
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception thrown while reading clears the whole snapshot.
                    newInfo.Reset();

                    newInfo.IsOnTrack = false;
                }
            }
            else
            {
                debugText += "Process: Not Found" + Environment.NewLine;

                // The process is searched for again at most once per second.
                if (findWatch.Elapsed.TotalSeconds > 1)
                {
                    ProcessMemory.Find(_module.ProcessName);
                    findWatch.Restart();
                }

                // Clearing the lock makes the pattern scan run again once the process reappears.
                pointerLocked = false;

                newInfo.Reset();

                newInfo.IsOnTrack = false;
            }

            // Every path except the early off-track returns, which send their own text, reaches
            // this point.
            if (Options != null)
                Options.UpdateData(debugText);
        }

        public void Poll()
        {
            // Calls that arrive within 10 ms of the last PollData skip the read, so newInfo is
            // unchanged for them.
            if (afterWatch.Elapsed.TotalMilliseconds >= 10)
            {
                PollData();

                afterWatch.Restart();
            }

            // Runs on every call, including skipped ones, and builds a new TelemetryInfo from
            // newInfo.
            info = new TelemetryInfo(newInfo);
        }
    }
}
