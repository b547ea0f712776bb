/*
 * Declares the name of the shared memory block and the sequential, byte-packed layouts of the
 * records read from it, so that Marshal can copy raw bytes straight into these classes. Field
 * order and types define the byte layout, so these declarations must match the layout of whatever
 * writes the block, field for field.
 */
using System;
using System.Runtime.InteropServices;
using System.IO.MemoryMappedFiles;
using PlatformCommon;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;

namespace HydroSim
{
    using static PlatformCommon.ProcessMemory.ProcessMath;

    public static class HydroSim
    {
        /// <summary>
        /// The Local\ prefix places the named object in the current session's namespace;
        /// Telemetry.StartUp opens the mapping by this exact name.
        /// </summary>
        public static string MAP_OBJECT_NAME = @"Local\HydroSimTelemetry";

        /// <summary>
        /// Pack = 1 removes all padding, so each field starts right after the previous one.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class ImpactIPC
        {
            public Vector3f position;
            public Vector3f force;
            public Vector3f acceleration;
            public Vector3f velocity;
            public double time;
            public byte impactType;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class TelemetryIPC
        {
            public uint update;
            /// <summary>
            /// Marshalled inline as exactly 16 bytes, so the id fills a fixed slot between update
            /// and position.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] id;
            public Vector3f position;
            public Vector3f rotation;
            public Quaternionf rotationQuaternion;
            public Vector3f velocity;
            public Vector3f angularVelocity;
            public Vector3f acceleration;
            public Vector3f angularAcceleration;
            public Vector3f localVelocity;
            public Vector3f localAngularVelocity;
            public Vector3f localAcceleration;
            public Vector3f localAngularAcceleration;

            public float rpm;
            public float maxRPM;
            public float limiterRPM;
            public float engineTorque;
            public float engineMaxTorque;
            public float speed;
            public float propRPM;
            public float throttle;
            public float canard;
            public float rudder;

            public float distance;
            public float lateralDistance;
            public float normalizedDistance;
            public float lapTime;
            public float lastLapTime;
            public float bestLapTime;
            public float currentSector;
            public int lap;
            public int lastLap;
            public int bestLap;

            public Byte state;
            public Byte engineIgnition;
            public Byte engineRunning;

            public Byte isTouchingWater;
            public Byte isTurbine;

            public float maxN2RPM;

            /// <summary>
            /// Last field of the layout; Marshal.SizeOf of this class, and so the number of bytes
            /// Telemetry reads, ends here.
            /// </summary>
            public byte impactsCount;
        }
    }
}
