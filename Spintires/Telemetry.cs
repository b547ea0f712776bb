/*
 * Reads vehicle telemetry out of the memory of a running off-road game process
 * (SpinTires/MudRunner, SnowRunner, Expeditions or RoadCraft) and exposes it as TelemetryInfo
 * snapshots. Poll is the entry point: it runs PollData at most every 10 ms, then rebuilds Info
 * from mNewInfo. PollData picks the game from the process name and scans code signatures until it
 * can lock a base pointer and offsets. It then re-walks the pointer chain from that base every
 * five seconds to find the vehicle, session, control, engine and wheel objects, and on each call
 * reads pose, motion, wheel and input values from them. StartUp attaches and clears the lock;
 * while the process is missing, PollData retries the attach once a second and clears the lock
 * again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PlatformCommon;
using PlatformCommon.Interface;
using PlatformCommon.ProcessMemory;
using System.Windows.Media.Media3D;

namespace Spintires
{
    public class Telemetry
    {
        /// <summary>
        /// Chosen in PollData from the process name; it selects which signatures, pointer chain and
        /// memory layout apply.
        /// </summary>
        public enum GameVersion
        {
            None = 0,
            SpinTires = 1,
            SnowRunner = 2,
            Expeditions = 3,
            RoadCraft = 4
        }

        public struct RTCarInfo
        {
            public float m11;
            public float m21;
            public float m31;
            public float m41;
            public float m12;
            public float m22;
            public float m32;
            public float m42;
            public float m13;
            public float m23;
            public float m33;
            public float m43;
            public ProcessMath.Vector4f Position;
        }

        /// <summary>
        /// Read as one block by ProcessMemory.Get on the SpinTires path, so field order and sizes
        /// decide which bytes each field receives; only Position and Quat are used here.
        /// </summary>
        public struct RTCarInfo2
        {
            public ProcessMath.Vector4f Position;
            public ProcessMath.Quaternionf Quat;
            public ProcessMath.Vector4f Unk;
            public ProcessMath.Vector4f Unk2;
            public ProcessMath.Vector4f Velocity;
            public ProcessMath.Vector4f Spin;
        }

        /// <summary>
        /// Block read with ProcessMemory.Get at the vehicle address for SnowRunner, Expeditions and
        /// RoadCraft. The translation row of Matrix gives position, Quat1 gives orientation, and
        /// Velocity and Spin give the motion values. Reordering or resizing any field shifts every
        /// field after it.
        /// </summary>
        public struct RTCarInfo3
        {
            public ProcessMath.Matrix4x4f Matrix;
            public ProcessMath.Vector4f Position1;
            public ProcessMath.Vector4f Position2;
            public ProcessMath.Quaternionf Quat1;
            public ProcessMath.Quaternionf Quat2;
            public ProcessMath.Vector4f Unk;
            public ProcessMath.Vector4f Unk2;
            public ProcessMath.Vector4f Unk3;
            public ProcessMath.Vector4f Unk4;
            public ProcessMath.Vector4f Velocity;
            public ProcessMath.Vector4f Spin;
        }

        /// <summary>
        /// Supplies the process name used to attach in StartUp and when retrying after the process
        /// disappears.
        /// </summary>
        IModule mModule;

        public bool IsInitialized
        {
            get
            {
                return isInitialized;
            }
        }

        bool mGameRan = false;
        bool isInitialized = false;

        int mModeLast = 0;

        /// <summary>
        /// For SpinTires this holds an absolute 32-bit address read from the code; for the other
        /// games it holds a resolved relative target. It is the root of the chain that is re-walked
        /// every five seconds.
        /// </summary>
        long mPointer;           // Pointer Obtained From Signature Scanning
        long mTimePointer;
        /// <summary>
        /// Set by the chain refresh. SnowRunner and Expeditions keep the second chain level here
        /// and add mTimeOffset to reach the packet time; RoadCraft stores an object whose float at
        /// +768 is the packet time. The SpinTires path does not use it.
        /// </summary>
        long mResultSession;
        /// <summary>
        /// Vehicle base found by the refresh. While it is 0, PollData reports off track and returns
        /// before reading anything.
        /// </summary>
        long mResult;
        /// <summary>
        /// RoadCraft only: steering is at +36 and the combined pedal value at +40.
        /// </summary>
        long mResultControl;
        /// <summary>
        /// RoadCraft only: the RPM float is at +152.
        /// </summary>
        long mResultEngine;

        /// <summary>
        /// Offsets learned during the signature scan. mTimeOffset locates the packet time from
        /// mResultSession. mSessionOffset (SnowRunner, one byte) is used in both the chain step and
        /// the control block address. mWheelOffset (Expeditions) leads from a wheel list entry to
        /// its object. mWheelSpeedOffset (Expeditions) locates wheel speed, and ride height sits
        /// 0x1C below it.
        /// </summary>
        int mTimeOffset = 0;
        int mSessionOffset = 0;
        int mVehicleOffset = 0;
        int mWheelOffset = 0;
        int mWheelSpeedOffset = 0;

        /// <summary>
        /// Six wheel object addresses, filled in index order by the refresh. The reads map 0 to
        /// front right and 1 to front left, average 2 with 4 for rear right, and average 3 with 5
        /// for rear left.
        /// </summary>
        long[] mWheelPointer = new long[6];

        bool mPatched = false;
        
        /// <summary>
        /// True once the signature scan for the current game has succeeded. While it is false, each
        /// PollData rescans instead of reading; StartUp and losing the process both clear it.
        /// </summary>
        bool mPointerLocked = false;

        /// <summary>
        /// Rebuilt by Poll from mNewInfo on every call; consumers read this, while PollData writes
        /// only into mNewInfo.
        /// </summary>
        public TelemetryInfo Info
        {
            get
            {
                return mInfo;
            }
        }
        /// <summary>
        /// The instance PollData writes into field by field during each read.
        /// </summary>
        public TelemetryInfo NewInfo
        {
            get
            {
                return mNewInfo;
            }
        }
        TelemetryInfo mInfo;
        TelemetryInfo mNewInfo;

        /// <summary>
        /// Optional; when set, it receives the debug text built during PollData.
        /// </summary>
        public Options Options;

        /// <summary>
        /// Limits reattach attempts to one per second while the process is missing.
        /// </summary>
        private Stopwatch mFindWatch = Stopwatch.StartNew();
        private Stopwatch mIntervalWatch = Stopwatch.StartNew();
        private Stopwatch mPacketWatch = Stopwatch.StartNew();
        /// <summary>
        /// Times the five-second refresh of the pointer chain. It starts at construction and is
        /// restarted only by a refresh, so the first refresh after locking happens once five
        /// seconds have passed since construction or the last refresh; until then mResult stays 0.
        /// </summary>
        private Stopwatch mResultWatch = Stopwatch.StartNew();
        /// <summary>
        /// Time since the game's packet time last changed; more than one second without a change
        /// marks the vehicle off track.
        /// </summary>
        private Stopwatch mSessionWatch = Stopwatch.StartNew();
        /// <summary>
        /// Velocity from the previous fresh sample, subtracted from the current one to estimate
        /// acceleration; all game paths share it.
        /// </summary>
        private Vector3D mLastVelocity;
        /// <summary>
        /// Limits Poll to running PollData at most once per 10 ms.
        /// </summary>
        private Stopwatch mAfter = Stopwatch.StartNew();
        private List<TelemetryInfo> mLastInfos = new List<TelemetryInfo>();

        /// <summary>
        /// Measures the time between PollData reads for the rate computed at the start of each
        /// read.
        /// </summary>
        Stopwatch mWatch;
        GameVersion mGameVersion = GameVersion.SpinTires;

        /// <summary>
        /// Both info objects are built with the same key. mWatch starts here, so the first rate
        /// measurement covers the time from construction to the first read.
        /// </summary>
        public Telemetry(IModule module, string key)
        {
            mModule = module;
            mInfo = new TelemetryInfo(key);
            mNewInfo = new TelemetryInfo(key);
            mWatch = new Stopwatch();
            mWatch.Start();
        }
        /// <summary>
        /// Clears the cached vehicle address and the signature lock so the next PollData rescans,
        /// then attaches by process name. IsInitialized reports whether the attach call threw.
        /// </summary>
        public void StartUp()
        {
            try
            {
                mResult = 0;
                mPatched = false;
                mPointerLocked = false;
                ProcessMemory.Find(mModule.ProcessName);
                isInitialized = true;
            }
            catch (Exception e)
            {
                isInitialized = false;
            }
        }
        /// <summary>
        /// Only clears the initialized flag; the attached process and the locked pointers and
        /// offsets keep their values.
        /// </summary>
        public void ShutDown()
        {
            try
            {
                isInitialized = false;
            }
            catch (Exception e)
            {

            }
        }

        RTCarInfo3 mCarInfo3;
        RTCarInfo2 mCarInfo2;
        RTCarInfo mCarInfo;

        /// <summary>
        /// Text describing the most recently resolved chain; it is added to the debug output only
        /// on polls that refresh the chain.
        /// </summary>
        string ptrSearch = string.Empty;
        /// <summary>
        /// Packet time seen on the previous read. An equal value means the game has not stepped,
        /// and the difference between the two is the step length used for acceleration.
        /// </summary>
        float sessionTimeLast = 0;
        /// <summary>
        /// Each call either attaches, scans signatures, or reads telemetry. Reading needs
        /// mPointerLocked true and a nonzero mResult. Any exception on the running-process path
        /// sets IsOnTrack false and the call finishes normally. The debug text goes to Options at
        /// the end or on the mResult == 0 return; the returns taken when the packet time has not
        /// changed skip it.
        /// </summary>
        public void PollData()
        {
            string debug = string.Empty;
            if (ProcessMemory.IsRunning)
            {
                debug += "Process: Found" + Environment.NewLine;
                try
                {
                    // Calls per second from the time since the previous read, e.g. 10 ms gives
                    // 1000 / 10 = 100. Restarting mWatch right after keeps each measurement to a
                    // single interval.
                    double mHz = 1000 / mWatch.Elapsed.TotalMilliseconds;
                    mWatch.Restart();

                    // Process names are matched exactly. An unmatched name keeps the previous
                    // mGameVersion, which starts as SpinTires.
                    switch (ProcessMemory.ProcessName)
                    {
                        case "spintires":
                        case "mudrunner":
                            mGameVersion = GameVersion.SpinTires;
                            break;
                        case "snowrunner":
                            mGameVersion = GameVersion.SnowRunner;
                            break;
                        case "expeditions":
                            mGameVersion = GameVersion.Expeditions;
                            break;
                        case "roadcraft - retail":
                            mGameVersion = GameVersion.RoadCraft;
                            break;
                    }

                    debug += "Game Version: " + mGameVersion.ToString() + Environment.NewLine;
                    debug += "Pointer Locked: " + mPointerLocked.ToString() + Environment.NewLine;

                    // Scan phase: it runs on every poll until the current game's scan succeeds,
                    // and no telemetry is read on a poll that scans.
                    if (!mPointerLocked)
                    {
                        if (mGameVersion == GameVersion.SpinTires)
                        {
                            string telemetrySignature = "83 ? 01 A3 ? ? ? ? EB ? 39 ? ? ? ? ? 74";
                            // A result above zero is taken as the match address.
                            long mActiveResultPointer = ProcessMemory.FindKey(telemetrySignature, -1, -1, -1);
                            if (mActiveResultPointer > 0)
                            {
                                // Steps forward from the match by the value HexLen returns for the
                                // signature, minus one. The four bytes just before that point hold
                                // an absolute 32-bit address, which becomes mPointer.
                                long instructionFinder = mActiveResultPointer + (ProcessMemory.HexLen(telemetrySignature) - 1);
                                mPointer = ProcessMemory.GetInt(instructionFinder - 0x4);
                                mPointerLocked = true;
                            }
                        }
                        else if (mGameVersion == GameVersion.SnowRunner)
                        {
                            string telemetrySignature = "48 89 45 98 E8 ? ? ? ? 48 89 45";
                            string timeSignature = "EB ? F3 0F 10 86 ? ? ? ? 41 0F 2F";
                            string vehicleSignature = "48 8B CA 49 8B 41 ? F3 ";
                            long mActiveResultPointer = ProcessMemory.FindKey(telemetrySignature, -1, -1, -1);
                            if (mActiveResultPointer > 0)
                            {
                                // Relative resolution: the 32-bit value stored in the four bytes
                                // before match+9 is added to match+9, which gives a second site;
                                // the same step at that site+7 gives mPointer. For example, a
                                // stored 0x100 with match+9 at 0x5000 yields 0x5100.
                                long instructionFinder = mActiveResultPointer + 9;

                                long instructionPointer = ProcessMemory.GetInt(instructionFinder - 0x4);
                                long mResult1 = instructionFinder + instructionPointer;

                                instructionFinder = mResult1 + 7;

                                instructionPointer = ProcessMemory.GetInt(instructionFinder - 0x4);
                                mPointer = instructionFinder + instructionPointer;
                                // SnowRunner uses a fixed packet-time offset instead of one read
                                // from a signature.
                                mTimeOffset = 0x12c;


                                long moFind = ProcessMemory.FindKey(vehicleSignature, -1, -1, -1);
                                if (moFind > 0)
                                {
                                    // Session Pointer 
                                    mSessionOffset = ProcessMemory.GetByte(moFind + 6);
                                    // The lock is set only here, so both the telemetry chain and
                                    // the session offset must be found before any reading starts;
                                    // otherwise the whole scan repeats on the next poll.
                                    mPointerLocked = true;
                                }
                            }
                        }
                        else if (mGameVersion == GameVersion.Expeditions)
                        {
                            string telemetrySignature = "E8 ? ? ? ? 4C ? ? 48 ? ? ? ? E8 ? ? ? ? 4C 8B ? 48";
                            string timeSignature = "90 41 0F 28 ? F3 0F 58 86";
                            string vehicleSignature = "48 8B CA 49 8B 41 ? F3 ";

                            string wheelSpeedSignature1 = "4c 03 b3 ? ? ? ? 48 ? ? 41 80 ? ? ? 0f 84";
                            string wheelSpeedSignature2 = "49 89 ? ? 4C 8B ? 48 8B ? ? ? ? ? F3";

                            string wheelSusspensionSignature1 = "80 ? ? ? 74 ? 49 ? ? ? ? ? ? F3 ? ? ? ? ? ? ? 83";


                            long mActiveResultPointer = ProcessMemory.FindKey(telemetrySignature, -1, -1, -1);
                            if (mActiveResultPointer > 0)
                            {
                                // Same two-step relative resolution as on the SnowRunner path,
                                // starting from match+18.
                                long instructionFinder = mActiveResultPointer + 18;
                                long instructionPointer = ProcessMemory.GetInt(instructionFinder - 0x4);
                                long mResult1 = instructionFinder + instructionPointer;

                                instructionFinder = mResult1 + 7;
                                instructionPointer = ProcessMemory.GetInt(instructionFinder - 0x4);
                                mPointer = instructionFinder + instructionPointer;

                                // Locking requires the time, wheel and suspension signatures to
                                // match in turn. A miss at any step leaves mPointerLocked false,
                                // and every scan, the telemetry one included, repeats on the next
                                // poll.
                                long mTimeFind = ProcessMemory.FindKey(timeSignature, -1, -1, -1);
                                if (mTimeFind > 0)
                                {
                                    // The packet-time offset is the 32-bit value nine bytes into
                                    // the time match.
                                    mTimeOffset = ProcessMemory.GetInt(mTimeFind + 9);

                                    long moFind = ProcessMemory.FindKey(wheelSpeedSignature2, -1, -1, -1);
                                    if (moFind > 0)
                                    {
                                        // Offset from each wheel list entry to its wheel object,
                                        // read ten bytes into the match.
                                        mWheelOffset = ProcessMemory.GetInt(moFind + 10);

                                        long mWheelSpeedFind = ProcessMemory.FindKey(wheelSusspensionSignature1, -1, -1, -1);
                                        if (mWheelSpeedFind > 0)
                                        {
                                            // Wheel speed offset, read 17 bytes into the match;
                                            // ride height is taken 0x1C below it when reading.
                                            mWheelSpeedOffset = ProcessMemory.GetInt(mWheelSpeedFind + 17);

                                            mPointerLocked = true;
                                        }
                                    }
                                }

                            }
                        }
                        else if (mGameVersion == GameVersion.RoadCraft)
                        {
                            string telemetrySignature = "48 8B 7C 24 20 48 83 3D ? ? ? ? 00 48 8B";
                            long mActiveResultPointer = ProcessMemory.FindKey(telemetrySignature, -1, -1, -1);
                            if (mActiveResultPointer > 0)
                            {
                                // RoadCraft resolves a single relative address: the 32-bit value
                                // at match+8 added to match+13.
                                long instructionFinder = mActiveResultPointer + 13;
                                long instructionPointer = ProcessMemory.GetInt(instructionFinder - 0x5);
                                mPointer = instructionFinder + instructionPointer;

                                mPointerLocked = true;
                            }
                        }
                    }
                    else
                    {

                        // Chain refresh, at most once every five seconds after locking. It
                        // re-reads the pointer levels from mPointer, so the resolved addresses
                        // follow whatever the chain currently points at without a rescan.
                        if (mResultWatch.Elapsed.TotalSeconds > 5)
                        {
                            if (mGameVersion == GameVersion.SpinTires)
                            {
                                // SpinTires needs only one 32-bit read here; the deeper levels are
                                // walked on every read in the telemetry step instead.
                                long mLevel1 = ProcessMemory.GetUInt(mPointer);

                                mResult = mLevel1;

                                // ptrSearch is rebuilt from scratch on each refresh, so the debug
                                // text shows only the latest chain.
                                ptrSearch = string.Empty;
                                ptrSearch += "Main Pointer: " + mPointer.ToString("X") + Environment.NewLine;
                                ptrSearch += "Level 1: " + mLevel1.ToString("X") + Environment.NewLine;
                            }
                            else if (mGameVersion == GameVersion.SnowRunner)
                            {
                                // Six dependent 64-bit reads. The second level doubles as the
                                // session object for packet time and controls, and the third level
                                // leads to the wheel list.
                                long mLevel1 = ProcessMemory.GetLong(mPointer);
                                long mLevel2 = ProcessMemory.GetLong(mLevel1 + 0x8);
                                long mLevel3 = ProcessMemory.GetLong(mLevel2 + mSessionOffset);
                                long mLevel4 = ProcessMemory.GetLong(mLevel3 + 0x1b0);
                                long mLevel5 = ProcessMemory.GetLong(mLevel4 + 32);
                                long mLevel6 = ProcessMemory.GetLong(mLevel5);
                                mResult = mLevel6;
                                mResultSession = mLevel2;

                                // The wheel list holds one 8-byte entry per wheel for six wheels.
                                // Each entry's object at +0x278 is the wheel address used for
                                // speed and ride height.
                                long mWheelLevel1 = ProcessMemory.GetLong(mLevel3 + 0xB0);
                                for (int i = 0; i < 6; i++)
                                {
                                    long mWheelLevel2 = ProcessMemory.GetLong(mWheelLevel1 + i * 8);
                                    long mWheelLevel3 = ProcessMemory.GetLong(mWheelLevel2 + 0x278);
                                    mWheelPointer[i] = mWheelLevel3;
                                }

                                ptrSearch = string.Empty;
                                ptrSearch += "Main Pointer: " + mPointer.ToString("X") + Environment.NewLine;
                                ptrSearch += "Time Pointer: " + mResultSession.ToString("X") + Environment.NewLine;
                                ptrSearch += "Wheel Pointer: " + mResultSession.ToString("X") + Environment.NewLine;
                                ptrSearch += "Level 1: " + mLevel1.ToString("X") + Environment.NewLine;
                                ptrSearch += "Level 2: " + mLevel2.ToString("X") + Environment.NewLine;
                                ptrSearch += "Level 3: " + mLevel3.ToString("X") + Environment.NewLine;
                                ptrSearch += "Level 4: " + mLevel4.ToString("X") + Environment.NewLine;
                            }
                            else if (mGameVersion == GameVersion.Expeditions)
                            {
                                // Same shape as the SnowRunner chain but with fixed offsets and a
                                // final +48 step. The wheel list sits at +0xC8 of the third level,
                                // and each object is reached through the scanned mWheelOffset.
                                long mLevel1 = ProcessMemory.GetLong(mPointer);
                                long mLevel2 = ProcessMemory.GetLong(mLevel1 + 0x8);
                                long mLevel3 = ProcessMemory.GetLong(mLevel2 + 0x78);
                                long mLevel4 = ProcessMemory.GetLong(mLevel3 + 0x200);
                                long mLevel5 = ProcessMemory.GetLong(mLevel4 + 32);
                                long mLevel6 = ProcessMemory.GetLong(mLevel5 + 48);
                                mResult = mLevel6;
                                mResultSession = mLevel2;

                                long mWheelLevel1 = ProcessMemory.GetLong(mLevel3 + 0xC8);
                                for (int i = 0; i < 6; i++)
                                {
                                    long mWheelLevel2 = ProcessMemory.GetLong(mWheelLevel1 + i * 8);
                                    mWheelPointer[i] = ProcessMemory.GetLong(mWheelLevel2 + mWheelOffset);
                                }

                                ptrSearch = string.Empty;
                                ptrSearch += "Main Pointer: " + mPointer.ToString("X") + Environment.NewLine;
                                ptrSearch += "Time Pointer: " + mResultSession.ToString("X") + Environment.NewLine;
                                ptrSearch += "Wheel Pointer: " + mResultSession.ToString("X") + Environment.NewLine;
                                ptrSearch += "Level 1: " + mLevel1.ToString("X") + Environment.NewLine;
                                ptrSearch += "Level 2: " + mLevel2.ToString("X") + Environment.NewLine;
                                ptrSearch += "Level 3: " + mLevel3.ToString("X") + Environment.NewLine;
                                ptrSearch += "Level 4: " + mLevel4.ToString("X") + Environment.NewLine;
                            }
                            else if (mGameVersion == GameVersion.RoadCraft)
                            {
                                // The second level is the hub: the vehicle, control, engine and
                                // wheel-list addresses all hang off it at fixed offsets. The
                                // session object is reached through a further pointer at +200.
                                long mLevel1 = ProcessMemory.GetLong(mPointer);
                                long mLevel2 = ProcessMemory.GetLong(mLevel1 + 344);
                                long mLevel3 = ProcessMemory.GetLong(mLevel2 + 192);
                                long mLevel4 = ProcessMemory.GetLong(mLevel2 + 200);

                                mResult = mLevel3;
                                mResultSession = ProcessMemory.GetLong(mLevel4 + 216);
                                mResultControl = ProcessMemory.GetLong(mLevel2 + 72);
                                mResultEngine = ProcessMemory.GetLong(mLevel2 + 248);

                                long mLevel5 = ProcessMemory.GetLong(mLevel2 + 168);
                                // 0 - 5
                                for (int i = 0; i < 6; i++)
                                {
                                    // Entries here are the wheel objects themselves, with no extra
                                    // hop.
                                    mWheelPointer[i] = ProcessMemory.GetLong(mLevel5 + i * 8);
                                }

                                ptrSearch = string.Empty;
                                ptrSearch += "Main Pointer: " + mPointer.ToString("X") + Environment.NewLine;
                                ptrSearch += "Time Pointer: " + mResultSession.ToString("X") + Environment.NewLine;
                                ptrSearch += "Wheel Pointer: " + mResultSession.ToString("X") + Environment.NewLine;
                                ptrSearch += "Level 1: " + mLevel1.ToString("X") + Environment.NewLine;
                                ptrSearch += "Level 2: " + mLevel2.ToString("X") + Environment.NewLine;
                                ptrSearch += "Level 3: " + mLevel3.ToString("X") + Environment.NewLine;
                            }

                            // Only refresh polls add the chain text to the debug output.
                            debug += ptrSearch;

                            mResultWatch.Restart();
                        }

                        // Until a refresh has produced a vehicle address, the vehicle is reported
                        // off track and the call stops. The debug text is sent here because the
                        // send at the end is skipped by this return.
                        if (mResult == 0)
                        {
                            if (Options != null)
                                Options.UpdateData(debug);
                            mNewInfo.IsOnTrack = false;
                            return;
                        }

                        if (mGameVersion == GameVersion.SpinTires)
                        {
                            // SpinTires needs two 32-bit hops from the vehicle base on every read
                            // to reach the body block read below.
                            long mResult1 = ProcessMemory.GetInt((long)ProcessMemory.GetInt(mResult + 0x8) + 0x100);

                            // Game time in seconds at +0xAC; it drives both the session detection
                            // and the step length.
                            float mPacketTime = ProcessMemory.GetFloat(mResult + 0xAC, false);

                            bool sessionOnGoing = true;
                            // An unchanged packet time counts as stopped only after more than one
                            // second without a change, so polling faster than the game updates
                            // does not flip IsOnTrack.
                            if (mPacketTime == sessionTimeLast)
                            {
                                // 1 sec no new packets
                                if (mSessionWatch.Elapsed.TotalSeconds > 1)
                                    sessionOnGoing = false;
                            }
                            else
                            {
                                mSessionWatch.Restart();
                            }
                            mNewInfo.IsOnTrack = sessionOnGoing;

                            // Step length since the last new sample. PacketTime is in
                            // milliseconds, e.g. 12.345 s becomes 12345. A zero step returns
                            // before any motion value is written. This keeps the acceleration
                            // division from dividing by zero and leaves the previous motion values
                            // in place.
                            float mDelta = (mPacketTime - sessionTimeLast);
                            sessionTimeLast = mPacketTime;
                            mNewInfo.PacketTime = (long)(mPacketTime * 1000d);
                            if (mDelta == 0f)
                                return;

                            mCarInfo2 = ProcessMemory.Get<RTCarInfo2>(mResult1 + 320);
                            ProcessMath.Vector3f eu = new ProcessMath.Vector3f();
                            // Orientation converted to Euler angles with the YXZ sequence; Y and Z
                            // are negated when mapped to roll and yaw.
                            ProcessMath.quaternion2Euler(mCarInfo2.Quat, ref eu, ProcessMath.RotSeq.YXZ);
                            mNewInfo.Roll = -eu.Y;
                            mNewInfo.Pitch = eu.X;
                            mNewInfo.Yaw = -eu.Z;

                            // Game Y and Z are swapped when position and velocity are copied.
                            mNewInfo.PositionX = mCarInfo2.Position.X;
                            mNewInfo.PositionY = mCarInfo2.Position.Z;
                            mNewInfo.PositionZ = mCarInfo2.Position.Y;

                            ProcessMath.Vector3f mVelocity = ProcessMemory.Get<ProcessMath.Vector3f>(mResult1 + 432);
                            mNewInfo.VelocityX = mVelocity.X;
                            mNewInfo.VelocityY = mVelocity.Z;
                            mNewInfo.VelocityZ = mVelocity.Y;

                            // Acceleration by finite difference: previous minus current velocity,
                            // divided by the step. Going from 10 to 12 m/s over 0.5 s gives (10 -
                            // 12) / 0.5 = -4 m/s², and the negation on output flips the sign back
                            // after conversion to g.
                            Vector3D diff = (mLastVelocity - mVelocity.ToVector3D()) / mDelta;
                            mLastVelocity = mVelocity.ToVector3D();

                            // The translation holds the world-frame difference and the rotation
                            // holds the inverse orientation. In the combined matrix, the offset is
                            // that difference rotated into the vehicle's frame; its Z, X and Y
                            // parts become lateral, longitudinal and vertical g.
                            Transform3DGroup mTransformGroup = new Transform3DGroup();
                            Quaternion rot0 = mCarInfo2.Quat.ToQuaternion();
                            rot0.Invert();
                            QuaternionRotation3D mLocalRotation = new QuaternionRotation3D(rot0);
                            mTransformGroup.Children.Clear();
                            mTransformGroup.Children.Add(new TranslateTransform3D(diff));
                            mTransformGroup.Children.Add(new RotateTransform3D(mLocalRotation));
                            mNewInfo.Lateral = -TelemetryUtilities.MS2ToGee(mTransformGroup.Value.OffsetZ);
                            mNewInfo.Longitudinal = -TelemetryUtilities.MS2ToGee(mTransformGroup.Value.OffsetX);
                            mNewInfo.Vertical = -TelemetryUtilities.MS2ToGee(mTransformGroup.Value.OffsetY);

                            // Spin is copied with no axis swap or sign change.
                            ProcessMath.Vector3f mSpin = ProcessMemory.Get<ProcessMath.Vector3f>(mResult1 + 448);
                            mNewInfo.SpinX = mSpin.X;
                            mNewInfo.SpinY = mSpin.Y;
                            mNewInfo.SpinZ = mSpin.Z;
                        }
                        else if (mGameVersion == GameVersion.SnowRunner)
                        {
                            // The packet time is read from the session object at the offset found
                            // during the scan.
                            float mPacketTime = ProcessMemory.GetFloat(mResultSession + mTimeOffset, false);
                            bool sessionOnGoing = true;
                            if (mPacketTime == sessionTimeLast)
                            {
                                // 1 sec no new packets
                                if (mSessionWatch.Elapsed.TotalSeconds > 1)
                                    sessionOnGoing = false;
                            }
                            else
                                mSessionWatch.Restart();
                            mNewInfo.IsOnTrack = sessionOnGoing;

                            float mDelta = (mPacketTime - sessionTimeLast);
                            sessionTimeLast = mPacketTime;
                            mNewInfo.PacketTime = (long)(mPacketTime * 1000d);
                            if (mDelta == 0f)
                                return;

                            // 0x170 is the same 368 used by the Expeditions and RoadCraft paths.
                            long carInfoAddress = mResult + 0x170;

                            mCarInfo3 = ProcessMemory.Get<RTCarInfo3>(carInfoAddress);
                            // Position comes from the translation row of the matrix, with Y and Z
                            // swapped.
                            mNewInfo.PositionX = mCarInfo3.Matrix.m41;
                            mNewInfo.PositionY = mCarInfo3.Matrix.m43;
                            mNewInfo.PositionZ = mCarInfo3.Matrix.m42;

                            ProcessMath.Vector3f eu = new ProcessMath.Vector3f();
                            ProcessMath.quaternion2Euler(mCarInfo3.Quat1, ref eu, ProcessMath.RotSeq.YXZ);

                            mNewInfo.Roll = -eu.Y;
                            mNewInfo.Pitch = eu.X;
                            mNewInfo.Yaw = -eu.Z;

                            Vector3D diff = (mLastVelocity - mCarInfo3.Velocity.ToVector3D()) / mDelta;
                            mLastVelocity = mCarInfo3.Velocity.ToVector3D();

                            Transform3DGroup mTransformGroup = new Transform3DGroup();
                            Quaternion rot0 = mCarInfo3.Quat1.ToQuaternion();
                            rot0.Invert();
                            QuaternionRotation3D mLocalRotation = new QuaternionRotation3D(rot0);
                            mTransformGroup.Children.Clear();
                            mTransformGroup.Children.Add(new TranslateTransform3D(diff));
                            mTransformGroup.Children.Add(new RotateTransform3D(mLocalRotation));
                            mNewInfo.Lateral = -TelemetryUtilities.MS2ToGee(mTransformGroup.Value.OffsetZ);
                            mNewInfo.Longitudinal = -TelemetryUtilities.MS2ToGee(mTransformGroup.Value.OffsetX);
                            mNewInfo.Vertical = -TelemetryUtilities.MS2ToGee(mTransformGroup.Value.OffsetY);

                            mNewInfo.VelocityX = mCarInfo3.Velocity.X;
                            mNewInfo.VelocityY = mCarInfo3.Velocity.Z;
                            mNewInfo.VelocityZ = mCarInfo3.Velocity.Y;

                            // All spin components are negated, and Y and Z are swapped.
                            mNewInfo.SpinX = -mCarInfo3.Spin.X;
                            mNewInfo.SpinY = -mCarInfo3.Spin.Z;
                            mNewInfo.SpinZ = -mCarInfo3.Spin.Y;

                            int mWheelOffset1 = 0x278;
                            int mRideHeightOffset = 0x14c;
                            int wheelSpeedOffset = 0x16C;
                            double mSuspensionScale = 1;

                            // Front wheels come from entries 0 and 1; each rear value averages two
                            // entries, e.g. speeds 3.0 and 5.0 give 4.0. An mSuspensionScale of 1
                            // leaves ride height unchanged.
                            mNewInfo.WheelSpeedFR = ProcessMemory.GetFloat(mWheelPointer[0] + wheelSpeedOffset, false);
                            mNewInfo.WheelSpeedFL = ProcessMemory.GetFloat(mWheelPointer[1] + wheelSpeedOffset, false);
                            mNewInfo.WheelSpeedRR = (ProcessMemory.GetFloat(mWheelPointer[2] + wheelSpeedOffset, false) + ProcessMemory.GetFloat(mWheelPointer[4] + wheelSpeedOffset, false)) / 2;
                            mNewInfo.WheelSpeedRL = (ProcessMemory.GetFloat(mWheelPointer[3] + wheelSpeedOffset, false) + ProcessMemory.GetFloat(mWheelPointer[5] + wheelSpeedOffset, false)) / 2;

                            mNewInfo.SuspensionFR = ProcessMemory.GetFloat(mWheelPointer[0] + mRideHeightOffset, false) * mSuspensionScale;
                            mNewInfo.SuspensionFL = ProcessMemory.GetFloat(mWheelPointer[1] + mRideHeightOffset, false) * mSuspensionScale;
                            mNewInfo.SuspensionRR = ((ProcessMemory.GetFloat(mWheelPointer[2] + mRideHeightOffset, false) + ProcessMemory.GetFloat(mWheelPointer[4] + mRideHeightOffset, false)) / 2) * mSuspensionScale;
                            mNewInfo.SuspensionRL = ((ProcessMemory.GetFloat(mWheelPointer[3] + mRideHeightOffset, false) + ProcessMemory.GetFloat(mWheelPointer[5] + mRideHeightOffset, false)) / 2) * mSuspensionScale;

                            // Control block, re-read on every read from the session object:
                            // steering at +64, combined pedal at +68, gear index at +116 and RPM
                            // at +0xB4.
                            long mLevel1 = ProcessMemory.GetLong(mResultSession + mSessionOffset + 0x8);

                            mNewInfo.Steering = ProcessMemory.GetFloat(mLevel1 + 64, false);

                            // One value carries both pedals. A positive value is reported as
                            // brake, and a negative one, negated, as throttle; e.g. -0.6 gives
                            // throttle 0.6 and brake 0.
                            float thr = ProcessMemory.GetFloat(mLevel1 + 68, false);
                            if (thr > 0)
                            {
                                mNewInfo.Throttle = 0;
                                mNewInfo.Brake = thr;
                            }
                            else
                            {
                                mNewInfo.Brake = 0;
                                mNewInfo.Throttle = -thr;
                            }

                            // Speed is the length of the velocity vector as stored, with no unit
                            // conversion.
                            mNewInfo.Speed = mCarInfo3.Velocity.ToVector3D().Length;
                            // Gear is the stored index plus one, so 0 reads as 1. RPM is scaled by
                            // 1000, e.g. 1.8 gives 1800.
                            mNewInfo.Gear = ProcessMemory.GetInt(mLevel1 + 116) + 1;
                            mNewInfo.RPM = ProcessMemory.GetFloat(mLevel1 + 0xB4, false) * 1000f;
                        }
                        else if (mGameVersion == GameVersion.Expeditions)
                        {
                            // Session detection, step handling and motion values follow the
                            // SnowRunner path; only the addresses differ.
                            float mPacketTime = ProcessMemory.GetFloat(mResultSession + mTimeOffset, false);
                            bool sessionOnGoing = true;
                            if (mPacketTime == sessionTimeLast)
                            {
                                // 1 sec no new packets
                                if (mSessionWatch.Elapsed.TotalSeconds > 1)
                                    sessionOnGoing = false;
                            }
                            else
                                mSessionWatch.Restart();
                            mNewInfo.IsOnTrack = sessionOnGoing;

                            float mDelta = (mPacketTime - sessionTimeLast);
                            sessionTimeLast = mPacketTime;
                            mNewInfo.PacketTime = (long)(mPacketTime * 1000.0);
                            if (mDelta == 0.0f)
                                return;

                            long carInfoAddress = mResult + 368;

                            mCarInfo3 = ProcessMemory.Get<RTCarInfo3>(carInfoAddress);
                            mNewInfo.PositionX = mCarInfo3.Matrix.m41;
                            mNewInfo.PositionY = mCarInfo3.Matrix.m43;
                            mNewInfo.PositionZ = mCarInfo3.Matrix.m42;

                            ProcessMath.Vector3f eu = new ProcessMath.Vector3f();
                            ProcessMath.quaternion2Euler(mCarInfo3.Quat1, ref eu, ProcessMath.RotSeq.YXZ);

                            mNewInfo.Roll = -eu.Y;
                            mNewInfo.Pitch = eu.X;
                            mNewInfo.Yaw = -eu.Z;

                            Vector3D diff = (mLastVelocity - mCarInfo3.Velocity.ToVector3D()) / mDelta;
                            mLastVelocity = mCarInfo3.Velocity.ToVector3D();

                            Transform3DGroup mTransformGroup = new Transform3DGroup();
                            Quaternion rot0 = mCarInfo3.Quat1.ToQuaternion();
                            rot0.Invert();
                            QuaternionRotation3D mLocalRotation = new QuaternionRotation3D(rot0);
                            mTransformGroup.Children.Clear();
                            mTransformGroup.Children.Add(new TranslateTransform3D(diff));
                            mTransformGroup.Children.Add(new RotateTransform3D(mLocalRotation));
                            mNewInfo.Lateral = -TelemetryUtilities.MS2ToGee(mTransformGroup.Value.OffsetZ);
                            mNewInfo.Longitudinal = -TelemetryUtilities.MS2ToGee(mTransformGroup.Value.OffsetX);
                            mNewInfo.Vertical = -TelemetryUtilities.MS2ToGee(mTransformGroup.Value.OffsetY);

                            mNewInfo.VelocityX = mCarInfo3.Velocity.X;
                            mNewInfo.VelocityY = mCarInfo3.Velocity.Z;
                            mNewInfo.VelocityZ = mCarInfo3.Velocity.Y;

                            mNewInfo.SpinX = -mCarInfo3.Spin.X;
                            mNewInfo.SpinY = -mCarInfo3.Spin.Z;
                            mNewInfo.SpinZ = -mCarInfo3.Spin.Y;

                            // Ride height sits 0x1C below the scanned wheel-speed offset, e.g. a
                            // scanned 0x200 gives 0x1E4. This path sets no steering, pedals, gear
                            // or RPM.
                            int mRideHeightOffset = mWheelSpeedOffset - 0x1C;
                            int wheelSpeedOffset = mWheelSpeedOffset;
                            double mSuspensionScale = 1;

                            mNewInfo.WheelSpeedFR = ProcessMemory.GetFloat(mWheelPointer[0] + wheelSpeedOffset, false);
                            mNewInfo.WheelSpeedFL = ProcessMemory.GetFloat(mWheelPointer[1] + wheelSpeedOffset, false);
                            mNewInfo.WheelSpeedRR = (ProcessMemory.GetFloat(mWheelPointer[2] + wheelSpeedOffset, false) + ProcessMemory.GetFloat(mWheelPointer[4] + wheelSpeedOffset, false)) / 2;
                            mNewInfo.WheelSpeedRL = (ProcessMemory.GetFloat(mWheelPointer[3] + wheelSpeedOffset, false) + ProcessMemory.GetFloat(mWheelPointer[5] + wheelSpeedOffset, false)) / 2;

                            mNewInfo.SuspensionFR = ProcessMemory.GetFloat(mWheelPointer[0] + mRideHeightOffset, false) * mSuspensionScale;
                            mNewInfo.SuspensionFL = ProcessMemory.GetFloat(mWheelPointer[1] + mRideHeightOffset, false) * mSuspensionScale;
                            mNewInfo.SuspensionRR = ((ProcessMemory.GetFloat(mWheelPointer[2] + mRideHeightOffset, false) + ProcessMemory.GetFloat(mWheelPointer[4] + mRideHeightOffset, false)) / 2) * mSuspensionScale;
                            mNewInfo.SuspensionRL = ((ProcessMemory.GetFloat(mWheelPointer[3] + mRideHeightOffset, false) + ProcessMemory.GetFloat(mWheelPointer[5] + mRideHeightOffset, false)) / 2) * mSuspensionScale;

                            mNewInfo.Speed = mCarInfo3.Velocity.ToVector3D().Length;
                        }
                        else if (mGameVersion == GameVersion.RoadCraft)
                        {
                            // RoadCraft reads its packet time at a fixed +768 in the session
                            // object.
                            float mPacketTime = ProcessMemory.GetFloat(mResultSession + 768, false);
                            bool sessionOnGoing = true;
                            if (mPacketTime == sessionTimeLast)
                            {
                                // 1 sec no new packets
                                if (mSessionWatch.Elapsed.TotalSeconds > 1)
                                    sessionOnGoing = false;
                            }
                            else
                                mSessionWatch.Restart();
                            mNewInfo.IsOnTrack = sessionOnGoing;

                            float mDelta = (mPacketTime - sessionTimeLast);
                            sessionTimeLast = mPacketTime;
                            mNewInfo.PacketTime = (long)(mPacketTime * 1000.0);
                            if (mDelta == 0.0f)
                                return;

                            long carInfoAddress = mResult + 368;

                            mCarInfo3 = ProcessMemory.Get<RTCarInfo3>(carInfoAddress);
                            mNewInfo.PositionX = mCarInfo3.Matrix.m41;
                            mNewInfo.PositionY = mCarInfo3.Matrix.m43;
                            mNewInfo.PositionZ = mCarInfo3.Matrix.m42;

                            ProcessMath.Vector3f eu = new ProcessMath.Vector3f();
                            ProcessMath.quaternion2Euler(mCarInfo3.Quat1, ref eu, ProcessMath.RotSeq.YXZ);

                            // Unlike the other paths, X goes to roll, Y negated goes to pitch, and
                            // yaw is not negated.
                            mNewInfo.Roll = eu.X;
                            mNewInfo.Pitch = -eu.Y;
                            mNewInfo.Yaw = eu.Z;

                            Vector3D diff = (mLastVelocity - mCarInfo3.Velocity.ToVector3D()) / mDelta;
                            mLastVelocity = mCarInfo3.Velocity.ToVector3D();

                            Transform3DGroup mTransformGroup = new Transform3DGroup();
                            Quaternion rot0 = mCarInfo3.Quat1.ToQuaternion();
                            rot0.Invert();
                            QuaternionRotation3D mLocalRotation = new QuaternionRotation3D(rot0);
                            mTransformGroup.Children.Clear();
                            mTransformGroup.Children.Add(new TranslateTransform3D(diff));
                            mTransformGroup.Children.Add(new RotateTransform3D(mLocalRotation));
                            mNewInfo.Lateral = -TelemetryUtilities.MS2ToGee(mTransformGroup.Value.OffsetZ);
                            mNewInfo.Longitudinal = -TelemetryUtilities.MS2ToGee(mTransformGroup.Value.OffsetX);
                            mNewInfo.Vertical = -TelemetryUtilities.MS2ToGee(mTransformGroup.Value.OffsetY);

                            mNewInfo.VelocityX = mCarInfo3.Velocity.X;
                            mNewInfo.VelocityY = mCarInfo3.Velocity.Z;
                            mNewInfo.VelocityZ = mCarInfo3.Velocity.Y;

                            // Only X is negated here; Y and Z are swapped as on the other paths.
                            mNewInfo.SpinX = -mCarInfo3.Spin.X;
                            mNewInfo.SpinY = mCarInfo3.Spin.Z;
                            mNewInfo.SpinZ = mCarInfo3.Spin.Y;

                            // Wheel objects are used directly at these fixed offsets.
                            // mSuspensionScale halves ride height, e.g. rear entries 0.4 and 0.6
                            // give (0.4 + 0.6) / 2 * 0.5 = 0.25.
                            int wheelSpeedOffset = 0x118;
                            int mRideHeightOffset = 0x2E8;
                            double mSuspensionScale = 0.5;

                            mNewInfo.WheelSpeedFR = ProcessMemory.GetFloat(mWheelPointer[0] + wheelSpeedOffset, false);
                            mNewInfo.WheelSpeedFL = ProcessMemory.GetFloat(mWheelPointer[1] + wheelSpeedOffset, false);
                            mNewInfo.WheelSpeedRR = (ProcessMemory.GetFloat(mWheelPointer[2] + wheelSpeedOffset, false) + ProcessMemory.GetFloat(mWheelPointer[4] + wheelSpeedOffset, false)) / 2;
                            mNewInfo.WheelSpeedRL = (ProcessMemory.GetFloat(mWheelPointer[3] + wheelSpeedOffset, false) + ProcessMemory.GetFloat(mWheelPointer[5] + wheelSpeedOffset, false)) / 2;

                            mNewInfo.SuspensionFR = ProcessMemory.GetFloat(mWheelPointer[0] + mRideHeightOffset, false) * mSuspensionScale;
                            mNewInfo.SuspensionFL = ProcessMemory.GetFloat(mWheelPointer[1] + mRideHeightOffset, false) * mSuspensionScale;
                            mNewInfo.SuspensionRR = ((ProcessMemory.GetFloat(mWheelPointer[2] + mRideHeightOffset, false) + ProcessMemory.GetFloat(mWheelPointer[4] + mRideHeightOffset, false)) / 2) * mSuspensionScale;
                            mNewInfo.SuspensionRL = ((ProcessMemory.GetFloat(mWheelPointer[3] + mRideHeightOffset, false) + ProcessMemory.GetFloat(mWheelPointer[5] + mRideHeightOffset, false)) / 2) * mSuspensionScale;

                            mNewInfo.Steering = ProcessMemory.GetFloat(mResultControl + 36, false);

                            // The pedal sign is the reverse of SnowRunner's: a negative value is
                            // brake, e.g. -0.3 gives brake 0.3, and a positive value is throttle.
                            float thr = ProcessMemory.GetFloat(mResultControl + 40, false);
                            if (thr < 0)
                            {
                                mNewInfo.Throttle = 0;
                                mNewInfo.Brake = -thr;
                            }
                            else
                            {
                                mNewInfo.Brake = 0;
                                mNewInfo.Throttle = thr;
                            }

                            mNewInfo.Speed = mCarInfo3.Velocity.ToVector3D().Length;
                            // Gear is reported as 0. RPM is used as read, without the factor of
                            // 1000 applied on the SnowRunner path.
                            mNewInfo.Gear = 0;
                            mNewInfo.RPM = ProcessMemory.GetFloat(mResultEngine + 152, false);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception during the scan, refresh or read ends up here. The vehicle is
                    // reported off track and the debug text is still sent below. Locks and
                    // addresses are kept, so the next poll tries again with them.
                    mNewInfo.IsOnTrack = false;
                }
            }
            else
            {
                // Process missing: attaching is retried at most once per second, and the vehicle
                // address and lock are dropped so signatures are rescanned once the game is
                // running again.
                debug += "Process: Not Found" + Environment.NewLine;
                if (mFindWatch.Elapsed.TotalSeconds > 1)
                {
                    ProcessMemory.Find(mModule.ProcessName);
                    mFindWatch.Restart();
                }

                mResult = 0;
                mPatched = false;
                mPointerLocked = false;
                mNewInfo.IsOnTrack = false;
            }

            // Reached after every path that does not return early, including the exception path.
            if (Options != null)
                Options.UpdateData(debug);
        }

        /// <summary>
        /// Meant to be called often: PollData runs only when at least 10 ms have passed since its
        /// last run, but Info is rebuilt from mNewInfo on every call, including calls that skip
        /// PollData.
        /// </summary>
        public void Poll()
        {
            if (mAfter.Elapsed.TotalMilliseconds >= 10)
            {
                PollData();
                mAfter.Restart();
            }

            mInfo = new TelemetryInfo(mNewInfo);
        }
    }
}
