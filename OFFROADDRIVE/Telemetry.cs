/*
 * Reads a running game's memory into one TelemetryInfo holding orientation, position, velocity and
 * g-forces. Poll is called repeatedly. While the process is absent, it retries ProcessMemory.Find
 * at most once a second. Once the process is present, it scans for a byte signature to get a root
 * address, then re-walks a pointer chain to the car record at most every five seconds. Each later
 * call reads that record into RTCarInfo. Acceleration comes from the velocity change between calls
 * divided by the change in the game's own clock, so sessionTimeLast and mLastVelocity carry over
 * between calls.
 */
namespace OFFROADDRIVE {
    using PlatformCommon;
    using PlatformCommon.ProcessMemory;
    using PlatformCommon.SharedMemory;
    using PlatformCommon.Interface;
    using System;
    using System.Diagnostics;
    using System.IO.MemoryMappedFiles;
    using System.Windows.Media.Media3D;
    using System.Runtime.InteropServices;

    public class Telemetry {
        /// <summary>
        /// Pack=1 with sequential layout places the fields back to back: a 4x4 matrix, 38 skipped
        /// floats, then velocity. Poll reads orientation from the matrix's upper 3x3 and position
        /// from m41 to m43.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack=1)]
        private struct RTCarInfo
        {
            public ProcessMath.Matrix4x4f matrix;
            /// <summary>
            /// ByValArray with SizeConst makes the marshaller step over exactly 38 floats (152
            /// bytes) inline, so vel lands at the right offset.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 38)]
            public float[] unk1;
            public ProcessMath.Vector3f vel;
        }
        /// <summary>
        /// mFindWatch throttles process lookup, mResultWatch throttles the pointer-chain walk, and
        /// mSessionWatch times how long the game clock has stayed unchanged.
        /// </summary>
        private Stopwatch mFindWatch = Stopwatch.StartNew();
        private Stopwatch mResultWatch = Stopwatch.StartNew();
        private Stopwatch mSessionWatch = Stopwatch.StartNew();

        private IModule mModule;
        private bool isInitialized;

        private TelemetryInfo newInfo;
        public bool IsInitialized { get { return isInitialized; } }
        public TelemetryInfo Info { get { return newInfo; } }
        public TelemetryInfo NewInfo { get { return newInfo; } }

        private string ptrSearch = String.Empty;
        private Int64 mScanPointer;
        private bool mScanSuccess;
        private Int64 mResult;
        private Stopwatch mWatch;
        private Vector3D mLastVelocity;
        private RTCarInfo mCarInfo;

        // shared memory
        private MemoryMappedFile mFileMap;
        private MemoryMappedViewAccessor mFileMapView;

        /// <summary>
        /// Previous game clock value, used both for the staleness check and for dt.
        /// </summary>
        private double sessionTimeLast = 0.0;

        public Telemetry(IModule module, string key) {
            mModule = module;
            isInitialized = false;
            newInfo = new TelemetryInfo(key);
            mWatch = new Stopwatch();
            mWatch.Start();
        }

        public void StartUp() {
            try {
                isInitialized = true;
            } catch (Exception) {
                isInitialized = false;
            }
        }

        public void Poll() {
            string output = String.Empty; // build a string to output to the screen for debugging
            if (ProcessMemory.IsRunning) {
                try {
                    if (!mScanSuccess) //if memory scanning was not succesful
                    {
                        //find the unique key that let us get player data
                        byte[] memoryBlock = { 0x8D, 0x04, 0x90, 0x85, 0xC0, 0x74, 0x0A, 0x83, 0xC0, 0x04, 0x74, 0x05, 0x8B, 0x00 };
                        // Only a positive result counts as found; otherwise mScanSuccess stays
                        // false and the next Poll scans again.
                        Int64 scanResult = ProcessMemory.FindKey(memoryBlock, -1, -1, -1);
                        if (scanResult > 0) {
                            //the player struct address is 4 bytes behind the key we search
                            mScanPointer = ProcessMemory.GetInt(scanResult - 4);
                            mScanSuccess = true;
                        }
                    } else {
                        newInfo.IsOnTrack = true;
                        //code to read poll game's memory, we'll start by getting the vehicle coordinates
                        if (mResultWatch.Elapsed.TotalSeconds > 5) {
                            //do new scan every 5 seconds
                            var p = ProcessMemory.GetUInt(mScanPointer);
                            // Each step reads a 32-bit unsigned address at a fixed offset from the
                            // previous one.
                            var q = ProcessMemory.GetUInt(p + 0x18);
                            var r = ProcessMemory.GetUInt(q + 0x8);
                            var s = ProcessMemory.GetUInt(r + 0x98);
                            mResult = ProcessMemory.GetUInt(s + 0x10);
                            ptrSearch = String.Empty;
                            ptrSearch += "Main Pointer: " + mScanPointer.ToString("X") + Environment.NewLine;
                            mResultWatch.Restart();
                        }

                        // Zero means no car record yet, including before the first walk, so the
                        // car is reported off track and nothing is read.
                        if (mResult == 0)
                        {
                            newInfo.IsOnTrack = false;
                            return;
                        }

                        Int64 carBase = mResult + 1104;
                        Int64 sessionTimeAddress = carBase + 252;
                        double sessionTime = ProcessMemory.GetFloat(sessionTimeAddress, false);

                        bool validPacket = true;
                        // An unchanged clock is tolerated for one second. For example, if the
                        // clock holds at 12.5 for more than a second, IsOnTrack turns false. Any
                        // change restarts the watch.
                        if (sessionTime == sessionTimeLast) {
                            if (mSessionWatch.Elapsed.TotalSeconds > 1)
                                validPacket = false;
                        } else {
                            mSessionWatch.Restart();
                        }
                        bool onTrack = true;
                        newInfo.IsOnTrack = (validPacket && onTrack);

                        // For example, a clock of 10.02 after 10.00 gives dt 0.02 and PacketTime
                        // 10020.
                        double dt = sessionTime - sessionTimeLast;
                        sessionTimeLast = sessionTime;

                        newInfo.PacketTime = (long) (sessionTime * 1000.0);

                        // No new frame, and dividing by zero below is avoided. The previous pose
                        // and forces stay as they were.
                        if (dt == 0.0)
                            return;

                        mCarInfo = ProcessMemory.Get<RTCarInfo>(carBase);
                        // Yaw comes from the first matrix row, pitch from m13 against that row's
                        // horizontal length, and roll (negated) from the second row.
                        newInfo.Yaw = Math.Atan2(mCarInfo.matrix.m11, mCarInfo.matrix.m12);
                        newInfo.Pitch = Math.Atan2(mCarInfo.matrix.m13, Math.Sqrt((mCarInfo.matrix.m11 * mCarInfo.matrix.m11) + (mCarInfo.matrix.m12  * mCarInfo.matrix.m12)));
                        newInfo.Roll = -Math.Atan2(mCarInfo.matrix.m23, Math.Sqrt( (mCarInfo.matrix.m21 * mCarInfo.matrix.m21) + (mCarInfo.matrix.m22 * mCarInfo.matrix.m22)));

                        newInfo.PositionX = mCarInfo.matrix.m41;
                        newInfo.PositionY = mCarInfo.matrix.m42;
                        newInfo.PositionZ = mCarInfo.matrix.m43;

                        double velScale = 0.1;
                        // Only the reported velocity is scaled; acceleration below uses the raw
                        // vector.
                        newInfo.VelocityX = mCarInfo.vel.X * velScale;
                        newInfo.VelocityY = mCarInfo.vel.Y * velScale;
                        newInfo.VelocityZ = mCarInfo.vel.Z * velScale;

                        // On the first frame mLastVelocity is the zero vector, so the result is
                        // the whole velocity divided by dt.
                        Vector3D acceleration = (mCarInfo.vel.ToVector3D() - mLastVelocity) / dt;
                        mLastVelocity = mCarInfo.vel.ToVector3D();

                        // Each row of the upper 3x3 is dotted with the world acceleration, giving
                        // its components along the car's axes.
                        var local = new Vector3D(
                            mCarInfo.matrix.m11 * acceleration.X + mCarInfo.matrix.m12 * acceleration.Y + mCarInfo.matrix.m13 * acceleration.Z,
                            mCarInfo.matrix.m21 * acceleration.X + mCarInfo.matrix.m22 * acceleration.Y + mCarInfo.matrix.m23 * acceleration.Z,
                            mCarInfo.matrix.m31 * acceleration.X + mCarInfo.matrix.m32 * acceleration.Y + mCarInfo.matrix.m33 * acceleration.Z);

                        double accelScale = 0.01;
                        // After scaling by 0.01, local X becomes longitudinal, negated Y becomes
                        // lateral and Z becomes vertical, each converted to g.
                        newInfo.Lateral = -TelemetryUtilities.MS2ToGee(local.Y*accelScale);
                        newInfo.Longitudinal = TelemetryUtilities.MS2ToGee(local.X*accelScale);
                        newInfo.Vertical = TelemetryUtilities.MS2ToGee(local.Z*accelScale);
                    }
                } catch (Exception ex) {
                    // A failed read ends this Poll. mScanSuccess is unchanged, so the next call
                    // retries from the same state.
                    Console.WriteLine(ex.Message);
                }
            } else {
                //reset the scan since the game closed
                output += "Process: Not Found" + Environment.NewLine;
                if (mFindWatch.Elapsed.TotalSeconds > 1) {
                    ProcessMemory.Find(mModule.ProcessName);
                    mFindWatch.Restart();
                }
                // Clearing the flag makes the signature scan run again once the game reappears.
                mScanSuccess = false;
                newInfo.IsOnTrack = false;
            }
        }

        public void ShutDown()
        {
            // Dropping the references and flags means a later Poll starts with a fresh signature
            // scan.
            mFileMap = null;
            mFileMapView = null;
            isInitialized = false;
            mScanSuccess = false;
        }
    }
}
