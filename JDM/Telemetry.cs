/*
 * Reads car telemetry directly from the running game's memory. Poll calls PollData, which retries
 * the process search while the game is missing. Once the game is found, PollData scans for a byte
 * pattern to locate a base pointer. On later polls it walks pointer chains from that base to car,
 * session, engine and wheel data and fills newInfo, which Poll then turns into info. pointerLocked
 * keeps the base across polls until the process is lost, and status text goes to Options when one
 * is attached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Media.Media3D;
using PlatformCommon.ProcessMemory;
using PlatformCommon.Interface;
using static PlatformCommon.TelemetryUtilities;
using static PlatformCommon.ProcessMemory.ProcessMath;

namespace JDM
{
    public class Telemetry
    {
        public bool IsInitialized { get { return isInitialized; } }
        public PlatformCommon.TelemetryInfo Info { get { return info; } }
        public PlatformCommon.TelemetryInfo NewInfo { get { return newInfo; } }

        private bool isInitialized = false;
        private IModule _module;

        private PlatformCommon.TelemetryInfo info;
        private PlatformCommon.TelemetryInfo newInfo;

        // keep track of when last check for process was made
        private Stopwatch findWatch = Stopwatch.StartNew();
        // keep track of latest update interval
        private Stopwatch intervalWatch = Stopwatch.StartNew();

        private Stopwatch packetWatch = Stopwatch.StartNew();
        private Stopwatch resultWatch = Stopwatch.StartNew();

        private Stopwatch sessionWatch = Stopwatch.StartNew();
        private Stopwatch afterWatch = Stopwatch.StartNew();

        // delta
        private Stopwatch deltaWatch = Stopwatch.StartNew();
        private List<PlatformCommon.TelemetryInfo> lastInfo = new List<PlatformCommon.TelemetryInfo>();

        /// <summary>
        /// Set once the pattern scan has produced mainPointer. It is cleared by StartUp and
        /// whenever the process is not running, which forces a fresh scan.
        /// </summary>
        private bool pointerLocked = false;

        private long mainPointer = 0;
        private long timePointer = 0;
        private long timeOffset = 0;
        private long physVerOffset = 0;
        private long controlPointer = 0;
        private long controlOffset = 0;
        private long physOffset = 0;

        private long resultControl = 0;
        private long resultEngine = 0;
        private long resultSession = 0;
        private long resultMain = 0;
        private long resultWheel = 0;
        private Int64 result = 0;
        private Int64 resultMain2 = 0;

        private string strResult = string.Empty;
        /// <summary>
        /// Game clock from the previous poll. Comparing against it detects a stalled clock and
        /// gives the frame delta.
        /// </summary>
        private double sessionTimeLast = 0.0;

        private Vector3D lastVelocity;

        public Options Options;

        public Telemetry(IModule module, string key)
        {
            _module = module;
            info = new PlatformCommon.TelemetryInfo(key);
            newInfo = new PlatformCommon.TelemetryInfo(key);
            deltaWatch = new Stopwatch();
            deltaWatch.Start();
        }

        public void StartUp()
        {
            try
            {
                pointerLocked = false;
                // If Find throws, isInitialized stays false. PollData still retries the search
                // later.
                ProcessMemory.Find(_module.ProcessName);
                isInitialized = true;
            }
            catch (Exception e)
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
            catch (Exception e) { }
        }

        public void PollData()
        {
            string statusText = string.Empty;

            if (ProcessMemory.IsRunning)
            {
                statusText += "Process: Found" + Environment.NewLine;

                try
                {
                    statusText += "Pointer Locked: " + pointerLocked.ToString() + Environment.NewLine;

                    // A scanning pass reads no car data, even when the scan succeeds. Values start
                    // flowing on the next poll.
                    if (!pointerLocked)
                    {
                        string sPtrInfo = "48 83 EC 20 48 39 0D ? ? ? ? 8B FA";
                        var ptr = ProcessMemory.FindKey(sPtrInfo, -1, -1, -1);

                        if (ptr > 0)
                        {
                            // In the pattern, the four wildcard bytes end 0xB bytes past the
                            // match. The 32-bit value they hold is added to the address just after
                            // them. For example, a match at 0x1000 with a stored value of 0x200
                            // gives mainPointer 0x120B.
                            long ptrOffset = ptr + 0xB;
                            mainPointer = ptrOffset + ProcessMemory.GetInt(ptrOffset - 4);
                            pointerLocked = true;
                        }
                    }
                    else
                    {
                        // Each step reads a pointer at the previous address plus a fixed offset. A
                        // read that throws anywhere in the chain is caught below and marks the car
                        // off track.
                        long ptr1 = ProcessMemory.GetLong(mainPointer);
                        long ptr2 = ProcessMemory.GetLong(ptr1 + 0x140);
                        long ptr3 = ProcessMemory.GetLong(ptr2 + 0x2D0);
                        long ptr4 = ProcessMemory.GetLong(ptr3 + 0x38);
                        long ptr5 = ProcessMemory.GetLong(ptr4 + 0x8);

                        resultMain = ProcessMemory.GetLong(ptr3 + 0x320);
                        resultSession = ProcessMemory.GetLong(ptr3 + 0x318);
                        resultWheel = ProcessMemory.GetLong(ptr5 + 0x1D0);

                        // A second chain, starting from the same first link, leads to the engine
                        // block used below for RPM, gear and speed.
                        long r1 = ProcessMemory.GetLong(ptr1 + 0x4A8);
                        long r2 = ProcessMemory.GetLong(r1 + 0x920);
                        long r3 = ProcessMemory.GetLong(r2 + 0x20);
                        long r4 = ProcessMemory.GetLong(r3 + 0x20);
                        resultEngine = ProcessMemory.GetLong(r4 + 0x3E0);

                        strResult = "";
                        strResult += "Main Pointer: " + mainPointer.ToString("X") + Environment.NewLine;
                        strResult += "Sesn Pointer: " + resultSession.ToString("X") + Environment.NewLine;
                        statusText += strResult;

                        // Without car or session data there is nothing to read. Status is pushed
                        // here because returning skips the status update at the end of the method.
                        if (resultMain == 0 || resultSession == 0)
                        {
                            this.Options?.UpdateData(statusText);
                            newInfo.IsOnTrack = false;
                            return;
                        }

                        // Read as float seconds and scaled by 1000 for PacketTime, so 12.5 becomes
                        // 12500.
                        double packetTime = ProcessMemory.GetFloat(resultSession + 0x2F8);
                        var inGameplay = true;

                        // Only an unchanged clock that lasts more than a second ends gameplay. A
                        // brief repeat, such as two polls within one game frame, still counts as
                        // on track.
                        if (packetTime == sessionTimeLast)
                        {
                            if (sessionWatch.Elapsed.TotalSeconds > 1.0)
                                inGameplay = false;
                        }
                        else
                        {
                            sessionWatch.Restart();
                        }

                        bool afterLoad = true;
                        newInfo.IsOnTrack = inGameplay && afterLoad;

                        var delta = packetTime - sessionTimeLast;
                        sessionTimeLast = packetTime;

                        newInfo.PacketTime = (long)(packetTime * 1000);

                        // A stalled clock returns here, before the motion reads. The earlier
                        // motion values stay in newInfo, and the status update at the end is
                        // skipped.
                        if (delta == 0.0) return;

                        // The orientation is stored as a double quaternion. It is narrowed to
                        // float, converted to Euler angles in z-y-x order, and then each angle is
                        // negated.
                        Quaternionf rotQ = ProcessMemory.Get<Quaterniond>(resultMain + 0x190).ToQuaternionF();
                        Vector3f rot = new Vector3f();
                        quaternion2Euler(rotQ, ref rot, RotSeq.zyx);

                        newInfo.Roll = -rot.X;
                        newInfo.Pitch = -rot.Y;
                        newInfo.Yaw = -rot.Z;

                        Vector3d pos = ProcessMemory.Get<Vector3d>(resultMain + 0x1B0);
                        // Each axis is scaled by 0.01, so a raw 12345 becomes 123.45.
                        newInfo.PositionX = pos.X * 0.01;
                        newInfo.PositionY = pos.Y * 0.01;
                        newInfo.PositionZ = pos.Z * 0.01;

                        Vector3d worldVelocity = ProcessMemory.Get<Vector3d>(resultMain + 0x298);
                        newInfo.VelocityX = worldVelocity.X;
                        newInfo.VelocityY = worldVelocity.Y;
                        newInfo.VelocityZ = worldVelocity.Z;

                        Vector3d worldSpin = ProcessMemory.Get<Vector3d>(resultMain + 0x280);
                        // X and Y of the spin vector are swapped as well as negated. Z is only
                        // negated.
                        newInfo.SpinX = -worldSpin.Y;
                        newInfo.SpinY = -worldSpin.X;
                        newInfo.SpinZ = -worldSpin.Z;

                        Vector3d grav = ProcessMemory.Get<Vector3d>(resultMain + 0x250);
                        // Each axis of this vector passes through MS2ToGee.
                        newInfo.Lateral = MS2ToGee(grav.X);
                        newInfo.Longitudinal = MS2ToGee(grav.Y);
                        newInfo.Vertical = MS2ToGee(grav.Z);

                        newInfo.RPM = ProcessMemory.GetFloat(resultEngine + 0x20);
                        //Gear +38 (1st=0, so +1)
                        newInfo.Gear = ProcessMemory.GetInt(resultEngine + 0x38) + 1;
                        //+34, kph
                        newInfo.Speed = KMHToMS2(ProcessMemory.GetFloat(resultEngine + 0x34));

                        // resultWheel holds four 8-byte pointers in FL, FR, RL, RR order. Speed
                        // and suspension are read at these offsets inside each pointed-to wheel
                        // object.
                        int wheelVelOffset = 0x9C; //+9C
                        int wheelSuspOffset = 0x68;

                        // Suspension equals raw * 0.000025 - 0.3. For example, a raw 12000 gives
                        // 0.3 - 0.3 = 0.0, and a raw 20000 gives 0.2.
                        var wheelSuspMult = 0.000025;
                        var wheelSuspOffs = -0.3;

                        //FL, FR, RL, RR
                        newInfo.WheelSpeedFL = ProcessMemory.GetFloat(ProcessMemory.GetLong(resultWheel)     + wheelVelOffset);
                        newInfo.WheelSpeedFR = ProcessMemory.GetFloat(ProcessMemory.GetLong(resultWheel + 8) + wheelVelOffset);
                        newInfo.WheelSpeedRL = ProcessMemory.GetFloat(ProcessMemory.GetLong(resultWheel + 16) + wheelVelOffset);
                        newInfo.WheelSpeedRR = ProcessMemory.GetFloat(ProcessMemory.GetLong(resultWheel + 24) + wheelVelOffset);
                        newInfo.SuspensionFL = ProcessMemory.GetFloat(ProcessMemory.GetLong(resultWheel) + wheelSuspOffset)      * wheelSuspMult + wheelSuspOffs;
                        newInfo.SuspensionFR = ProcessMemory.GetFloat(ProcessMemory.GetLong(resultWheel + 8) + wheelSuspOffset)  * wheelSuspMult + wheelSuspOffs;
                        newInfo.SuspensionRL = ProcessMemory.GetFloat(ProcessMemory.GetLong(resultWheel + 16) + wheelSuspOffset) * wheelSuspMult + wheelSuspOffs;
                        newInfo.SuspensionRR = ProcessMemory.GetFloat(ProcessMemory.GetLong(resultWheel + 24) + wheelSuspOffset) * wheelSuspMult + wheelSuspOffs;
                    }
                }
                catch (Exception)
                {
                    // A failed read leaves whatever newInfo fields were already written this poll
                    // and only clears IsOnTrack.
                    newInfo.IsOnTrack = false;
                }
            }
            else
            {
                statusText += "Process: Not Found" + Environment.NewLine;

                // The search is retried at most once a second while the game is missing.
                // pointerLocked is cleared so a restarted game is scanned again.
                if (findWatch.Elapsed.TotalSeconds > 1.0)
                {
                    ProcessMemory.Find(_module.ProcessName);
                    findWatch.Restart();
                }

                pointerLocked = false;
                newInfo.IsOnTrack = false;
            }

            this.Options?.UpdateData(statusText);
        }

        public void Poll()
        {
            PollData();

            // info is rebuilt from newInfo only after PollData finishes. Info therefore changes
            // once per poll, including on the early-return paths.
            info = new PlatformCommon.TelemetryInfo(newInfo);
        }

        public struct RTCarInfo
        {
            public Matrix4x4f Matrix;
            public Vector4f Velocity;
            public Vector4f Spin;
            public Vector4f Unk;
            public Quaternionf Quat;
        };

        private RTCarInfo infoCar = new RTCarInfo();
    }
}
