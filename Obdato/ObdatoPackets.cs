/*
 * Declares, one set per season, the packet id enums and the fixed-layout structs for the headers
 * and per-car bodies of the F1 packets, plus one struct for the WRC packet. Every struct is
 * Sequential with Pack = 1, so fields sit back to back in declared order with no padding.
 * Marshal.SizeOf therefore equals the sum of the field sizes, with each ByValArray inlined as
 * SizeConst elements. The types hold no code. The header's m_packetId and each season's
 * PacketTypes enum are both bytes, so an id casts straight to the enum.
 */
using System.Runtime.InteropServices;

namespace Obdato
{
    // The F1 2018-2025 UDP packets as the games' published specifications lay them out (little
    // endian, packed), and the EA SPORTS WRC "wrc" packet. Packet bodies start after the header, so
    // the Packet* structs here hold only what follows it.

    public enum PacketTypes2018 : byte { Motion, Session, LapData, Event, Participants, CarSetups, CarTelemetry, CarStatus }
    /// <summary>
    /// Each PacketTypes enum numbers its members from 0 in declared order, and every later season
    /// only appends names. So Motion is 0 and CarStatus is 7 in all eight enums.
    /// </summary>
    public enum PacketTypes2019 : byte { Motion, Session, LapData, Event, Participants, CarSetups, CarTelemetry, CarStatus }
    /// <summary>
    /// 2020 appends FinalClassification as 8 and LobbyInfo as 9.
    /// </summary>
    public enum PacketTypes2020 : byte { Motion, Session, LapData, Event, Participants, CarSetups, CarTelemetry, CarStatus, FinalClassification, LobbyInfo }
    /// <summary>
    /// 2021 appends CarDamage as 10 and SessionHistory as 11; 2022 has the same members and values.
    /// </summary>
    public enum PacketTypes2021 : byte { Motion, Session, LapData, Event, Participants, CarSetups, CarTelemetry, CarStatus, FinalClassification, LobbyInfo, CarDamage, SessionHistory }
    public enum PacketTypes2022 : byte { Motion, Session, LapData, Event, Participants, CarSetups, CarTelemetry, CarStatus, FinalClassification, LobbyInfo, CarDamage, SessionHistory }
    /// <summary>
    /// 2023 appends TyreSets as 12 and MotionEx as 13.
    /// </summary>
    public enum PacketTypes2023 : byte { Motion, Session, LapData, Event, Participants, CarSetups, CarTelemetry, CarStatus, FinalClassification, LobbyInfo, CarDamage, SessionHistory, TyreSets, MotionEx }
    /// <summary>
    /// 2024 appends TimeTrial as 14.
    /// </summary>
    public enum PacketTypes2024 : byte { Motion, Session, LapData, Event, Participants, CarSetups, CarTelemetry, CarStatus, FinalClassification, LobbyInfo, CarDamage, SessionHistory, TyreSets, MotionEx, TimeTrial }
    /// <summary>
    /// 2025 appends LapPositions as 15. Since the enum is a byte, any id byte casts to it without
    /// error; 16 and above just match no named member.
    /// </summary>
    public enum PacketTypes2025 : byte { Motion, Session, LapData, Event, Participants, CarSetups, CarTelemetry, CarStatus, FinalClassification, LobbyInfo, CarDamage, SessionHistory, TyreSets, MotionEx, TimeTrial, LapPositions }

    // --- Headers (21, 23, 24 and 29 bytes) ---

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketHeader2018
    {
        /// <summary>
        /// 2018 offsets: format 0-1, packet version 2, packet id 3, session UID 4-11, session time
        /// 12-15, frame 16-19. The UID is unaligned, which Pack = 1 permits.
        /// </summary>
        public ushort m_packetFormat;
        public byte m_packetVersion, m_packetId;
        public ulong m_sessionUID;
        public float m_sessionTime;
        public uint m_frameIdentifier;
        /// <summary>
        /// The player car index is the last byte, at offset 20, closing the 21 bytes.
        /// </summary>
        public byte m_playerCarIndex;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketHeader2019
    {
        public ushort m_packetFormat;
        /// <summary>
        /// Two game version bytes now come before the packet version, moving the packet id from
        /// offset 3 to 5 and the player car index to 22, for 23 bytes in all.
        /// </summary>
        public byte m_gameMajorVersion, m_gameMinorVersion, m_packetVersion, m_packetId;
        public ulong m_sessionUID;
        public float m_sessionTime;
        public uint m_frameIdentifier;
        public byte m_playerCarIndex;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketHeader2020
    {
        public ushort m_packetFormat;
        public byte m_gameMajorVersion, m_gameMinorVersion, m_packetVersion, m_packetId;
        public ulong m_sessionUID;
        public float m_sessionTime;
        public uint m_frameIdentifier;
        /// <summary>
        /// The secondary player car index is appended at offset 23, making 24 bytes; 2021 and 2022
        /// repeat this layout field for field.
        /// </summary>
        public byte m_playerCarIndex, m_secondaryPlayerCarIndex;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketHeader2021
    {
        public ushort m_packetFormat;
        public byte m_gameMajorVersion, m_gameMinorVersion, m_packetVersion, m_packetId;
        public ulong m_sessionUID;
        public float m_sessionTime;
        public uint m_frameIdentifier;
        public byte m_playerCarIndex, m_secondaryPlayerCarIndex;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketHeader2022
    {
        public ushort m_packetFormat;
        public byte m_gameMajorVersion, m_gameMinorVersion, m_packetVersion, m_packetId;
        public ulong m_sessionUID;
        public float m_sessionTime;
        public uint m_frameIdentifier;
        public byte m_playerCarIndex, m_secondaryPlayerCarIndex;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketHeader2023
    {
        public ushort m_packetFormat;
        /// <summary>
        /// m_gameYear comes right after the format, so the version bytes shift by one and the
        /// packet id sits at offset 6.
        /// </summary>
        public byte m_gameYear, m_gameMajorVersion, m_gameMinorVersion, m_packetVersion, m_packetId;
        public ulong m_sessionUID;
        public float m_sessionTime;
        /// <summary>
        /// The overall frame identifier adds 4 bytes at 23-26, leaving the two car indexes at 27
        /// and 28 of the 29 bytes.
        /// </summary>
        public uint m_frameIdentifier, m_overallFrameIdentifier;
        public byte m_playerCarIndex, m_secondaryPlayerCarIndex;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketHeader2024
    {
        /// <summary>
        /// Same 29-byte layout as 2023, with the packet id at offset 6.
        /// </summary>
        public ushort m_packetFormat;
        public byte m_gameYear, m_gameMajorVersion, m_gameMinorVersion, m_packetVersion, m_packetId;
        public ulong m_sessionUID;
        public float m_sessionTime;
        public uint m_frameIdentifier, m_overallFrameIdentifier;
        public byte m_playerCarIndex, m_secondaryPlayerCarIndex;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketHeader2025
    {
        /// <summary>
        /// Unchanged from 2024, so m_packetId is at offset 6 in every header from 2023 on.
        /// </summary>
        public ushort m_packetFormat;
        public byte m_gameYear, m_gameMajorVersion, m_gameMinorVersion, m_packetVersion, m_packetId;
        public ulong m_sessionUID;
        public float m_sessionTime;
        public uint m_frameIdentifier, m_overallFrameIdentifier;
        public byte m_playerCarIndex, m_secondaryPlayerCarIndex;
    }

    // --- Motion ---

    /// <summary>
    /// One car's motion entry, 60 bytes, the same in every season 2018-2025.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarMotionData
    {
        /// <summary>
        /// Offsets: world position 0-11 and world velocity 12-23, both as floats.
        /// </summary>
        public float m_worldPositionX, m_worldPositionY, m_worldPositionZ;
        public float m_worldVelocityX, m_worldVelocityY, m_worldVelocityZ;
        /// <summary>
        /// The forward and right directions are 2-byte shorts, not floats, at 24-29 and 30-35. Any
        /// scaling back to a vector is left to the reader of these values.
        /// </summary>
        public short m_worldForwardDirX, m_worldForwardDirY, m_worldForwardDirZ;
        public short m_worldRightDirX, m_worldRightDirY, m_worldRightDirZ;
        /// <summary>
        /// G-forces at 36-47 and yaw, pitch and roll at 48-59 end the 60 bytes.
        /// </summary>
        public float m_gForceLateral, m_gForceLongitudinal, m_gForceVertical;
        public float m_yaw, m_pitch, m_roll;
    }

    /// <summary>
    /// The 2018 motion body holds 20 car entries of 60 bytes (1200), five per-wheel arrays of four
    /// floats (80), nine local and angular floats (36) and the front wheels angle (4), for 1320
    /// bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketMotionData2018
    {
        /// <summary>
        /// ByValArray with SizeConst inlines exactly 20 entries. In a default struct this array,
        /// like every array field here, is null until assigned.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)] public CarMotionData[] m_carMotionData;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionPosition;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionVelocity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionAcceleration;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelSpeed;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelSlip;
        /// <summary>
        /// From here on each field is one value for the whole packet rather than one per car entry.
        /// </summary>
        public float m_localVelocityX, m_localVelocityY, m_localVelocityZ;
        public float m_angularVelocityX, m_angularVelocityY, m_angularVelocityZ;
        public float m_angularAccelerationX, m_angularAccelerationY, m_angularAccelerationZ;
        public float m_frontWheelsAngle;
    }

    /// <summary>
    /// Same layout and 1320 bytes as 2018.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketMotionData2019
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)] public CarMotionData[] m_carMotionData;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionPosition;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionVelocity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionAcceleration;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelSpeed;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelSlip;
        public float m_localVelocityX, m_localVelocityY, m_localVelocityZ;
        public float m_angularVelocityX, m_angularVelocityY, m_angularVelocityZ;
        public float m_angularAccelerationX, m_angularAccelerationY, m_angularAccelerationZ;
        public float m_frontWheelsAngle;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketMotionData2020
    {
        /// <summary>
        /// From 2020 the array holds 22 entries (1320 bytes), so the wheel arrays start at offset
        /// 1320 instead of 1200 and the body grows to 1440.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)] public CarMotionData[] m_carMotionData;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionPosition;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionVelocity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionAcceleration;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelSpeed;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelSlip;
        public float m_localVelocityX, m_localVelocityY, m_localVelocityZ;
        public float m_angularVelocityX, m_angularVelocityY, m_angularVelocityZ;
        public float m_angularAccelerationX, m_angularAccelerationY, m_angularAccelerationZ;
        public float m_frontWheelsAngle;
    }

    /// <summary>
    /// Same 1440-byte layout as 2020, and 2022 is the same again.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketMotionData2021
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)] public CarMotionData[] m_carMotionData;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionPosition;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionVelocity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionAcceleration;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelSpeed;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelSlip;
        public float m_localVelocityX, m_localVelocityY, m_localVelocityZ;
        public float m_angularVelocityX, m_angularVelocityY, m_angularVelocityZ;
        public float m_angularAccelerationX, m_angularAccelerationY, m_angularAccelerationZ;
        public float m_frontWheelsAngle;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketMotionData2022
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)] public CarMotionData[] m_carMotionData;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionPosition;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionVelocity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionAcceleration;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelSpeed;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelSlip;
        public float m_localVelocityX, m_localVelocityY, m_localVelocityZ;
        public float m_angularVelocityX, m_angularVelocityY, m_angularVelocityZ;
        public float m_angularAccelerationX, m_angularAccelerationY, m_angularAccelerationZ;
        public float m_frontWheelsAngle;
    }

    /// <summary>
    /// From 2023 the motion body is only the 22-entry array of 1320 bytes; the wheel, local and
    /// angular values appear in PacketMotionExData2023 instead.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketMotionData2023
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)] public CarMotionData[] m_carMotionData;
    }

    /// <summary>
    /// Same 1320 bytes as 2023; 2025 below repeats it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketMotionData2024
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)] public CarMotionData[] m_carMotionData;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketMotionData2025
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)] public CarMotionData[] m_carMotionData;
    }

    /// <summary>
    /// The player car's extra motion data, a packet of its own from 2023 (188 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketMotionExData2023
    {
        /// <summary>
        /// Eight per-wheel float arrays of 16 bytes each fill offsets 0-127. Compared with the 2022
        /// motion body, slip is split into ratio and angle, and lateral and longitudinal forces are
        /// added.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionPosition;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionVelocity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionAcceleration;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelSpeed;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelSlipRatio;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelSlipAngle;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelLatForce;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelLongForce;
        /// <summary>
        /// The single floats follow: centre of gravity height at 128, local velocity 132-143,
        /// angular velocity 144-155, angular acceleration 156-167 and front wheels angle 168-171.
        /// </summary>
        public float m_heightOfCOGAboveGround;
        public float m_localVelocityX, m_localVelocityY, m_localVelocityZ;
        public float m_angularVelocityX, m_angularVelocityY, m_angularVelocityZ;
        public float m_angularAccelerationX, m_angularAccelerationY, m_angularAccelerationZ;
        public float m_frontWheelsAngle;
        /// <summary>
        /// The vertical wheel forces end the struct at 172-187.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelVertForce;
    }

    /// <summary>
    /// 2023's layout plus the aero heights, roll angles and chassis yaw (208 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketMotionExData2024
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionPosition;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionVelocity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionAcceleration;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelSpeed;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelSlipRatio;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelSlipAngle;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelLatForce;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelLongForce;
        public float m_heightOfCOGAboveGround;
        public float m_localVelocityX, m_localVelocityY, m_localVelocityZ;
        public float m_angularVelocityX, m_angularVelocityY, m_angularVelocityZ;
        public float m_angularAccelerationX, m_angularAccelerationY, m_angularAccelerationZ;
        public float m_frontWheelsAngle;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelVertForce;
        /// <summary>
        /// The five new floats sit at 188-207 after a first 188 bytes identical to 2023, so every
        /// earlier field keeps its offset.
        /// </summary>
        public float m_frontAeroHeight, m_rearAeroHeight, m_frontRollAngle, m_rearRollAngle, m_chassisYaw;
    }

    /// <summary>
    /// 2024's layout plus chassis pitch and the wheel cambers (244 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketMotionExData2025
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionPosition;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionVelocity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_suspensionAcceleration;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelSpeed;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelSlipRatio;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelSlipAngle;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelLatForce;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelLongForce;
        public float m_heightOfCOGAboveGround;
        public float m_localVelocityX, m_localVelocityY, m_localVelocityZ;
        public float m_angularVelocityX, m_angularVelocityY, m_angularVelocityZ;
        public float m_angularAccelerationX, m_angularAccelerationY, m_angularAccelerationZ;
        public float m_frontWheelsAngle;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelVertForce;
        /// <summary>
        /// Chassis pitch joins the 2024 floats, making six at 188-211. The camber arrays follow at
        /// 212-227 and 228-243.
        /// </summary>
        public float m_frontAeroHeight, m_rearAeroHeight, m_frontRollAngle, m_rearRollAngle, m_chassisYaw, m_chassisPitch;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelCamber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_wheelCamberGain;
    }

    // --- Car telemetry (one car's entry) ---

    /// <summary>
    /// 53 bytes; throttle and brake are 0..100 and steer -100..100 in this season.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarTelemetryData2018
    {
        /// <summary>
        /// Offsets: speed 0-1, throttle 2, steer 3, brake 4, clutch 5, gear 6, engine RPM 7-8, DRS
        /// 9, rev lights percent 10.
        /// </summary>
        public ushort m_speed;
        public byte m_throttle;
        /// <summary>
        /// Steer is an sbyte, so it can be negative; a raw byte 0xFF reads as -1.
        /// </summary>
        public sbyte m_steer;
        public byte m_brake, m_clutch;
        /// <summary>
        /// Gear is signed too, so values below zero can be represented.
        /// </summary>
        public sbyte m_gear;
        public ushort m_engineRPM;
        public byte m_drs, m_revLightsPercent;
        /// <summary>
        /// Three ushort temperature arrays fill 11-34, followed by engine temperature at 35-36 and
        /// the tyre pressures as floats at 37-52.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public ushort[] m_brakesTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public ushort[] m_tyresSurfaceTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public ushort[] m_tyresInnerTemperature;
        public ushort m_engineTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_tyresPressure;
    }

    /// <summary>
    /// 66 bytes; the pedals and steering are floats from this season on.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarTelemetryData2019
    {
        public ushort m_speed;
        /// <summary>
        /// Throttle, steer and brake are now 4-byte floats at 2-13. Clutch moves from offset 5 to
        /// 14, and everything after it shifts by 9 bytes.
        /// </summary>
        public float m_throttle, m_steer, m_brake;
        public byte m_clutch;
        public sbyte m_gear;
        public ushort m_engineRPM;
        public byte m_drs, m_revLightsPercent;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public ushort[] m_brakesTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public ushort[] m_tyresSurfaceTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public ushort[] m_tyresInnerTemperature;
        public ushort m_engineTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_tyresPressure;
        /// <summary>
        /// The four surface type bytes are new and end the 66 bytes at 62-65.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_surfaceType;
    }

    /// <summary>
    /// 58 bytes; tyre temperatures shrink to one byte each.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarTelemetryData2020
    {
        public ushort m_speed;
        public float m_throttle, m_steer, m_brake;
        public byte m_clutch;
        public sbyte m_gear;
        public ushort m_engineRPM;
        public byte m_drs, m_revLightsPercent;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public ushort[] m_brakesTemperature;
        /// <summary>
        /// Surface and inner tyre temperatures drop from ushort to byte arrays, 8 bytes instead of
        /// 16, which takes the size from 66 to 58.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresSurfaceTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresInnerTemperature;
        public ushort m_engineTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_tyresPressure;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_surfaceType;
    }

    /// <summary>
    /// 60 bytes; adds the rev lights bit value. 2022 to 2025 keep this layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarTelemetryData2021
    {
        public ushort m_speed;
        public float m_throttle, m_steer, m_brake;
        public byte m_clutch;
        public sbyte m_gear;
        public ushort m_engineRPM;
        public byte m_drs, m_revLightsPercent;
        /// <summary>
        /// The rev lights bit value is inserted at 20-21, right after the rev lights percent, so
        /// every later field sits 2 bytes further on than in 2020.
        /// </summary>
        public ushort m_revLightsBitValue;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public ushort[] m_brakesTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresSurfaceTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresInnerTemperature;
        public ushort m_engineTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_tyresPressure;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_surfaceType;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarTelemetryData2022
    {
        public ushort m_speed;
        public float m_throttle, m_steer, m_brake;
        public byte m_clutch;
        public sbyte m_gear;
        public ushort m_engineRPM;
        public byte m_drs, m_revLightsPercent;
        public ushort m_revLightsBitValue;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public ushort[] m_brakesTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresSurfaceTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresInnerTemperature;
        public ushort m_engineTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_tyresPressure;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_surfaceType;
    }

    /// <summary>
    /// 2023, 2024 and 2025 repeat this layout field for field. Each season keeps its own type, so
    /// changing one leaves the others as they are.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarTelemetryData2023
    {
        public ushort m_speed;
        public float m_throttle, m_steer, m_brake;
        public byte m_clutch;
        public sbyte m_gear;
        public ushort m_engineRPM;
        public byte m_drs, m_revLightsPercent;
        public ushort m_revLightsBitValue;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public ushort[] m_brakesTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresSurfaceTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresInnerTemperature;
        public ushort m_engineTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_tyresPressure;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_surfaceType;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarTelemetryData2024
    {
        public ushort m_speed;
        public float m_throttle, m_steer, m_brake;
        public byte m_clutch;
        public sbyte m_gear;
        public ushort m_engineRPM;
        public byte m_drs, m_revLightsPercent;
        public ushort m_revLightsBitValue;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public ushort[] m_brakesTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresSurfaceTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresInnerTemperature;
        public ushort m_engineTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_tyresPressure;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_surfaceType;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarTelemetryData2025
    {
        public ushort m_speed;
        public float m_throttle, m_steer, m_brake;
        public byte m_clutch;
        public sbyte m_gear;
        public ushort m_engineRPM;
        public byte m_drs, m_revLightsPercent;
        public ushort m_revLightsBitValue;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public ushort[] m_brakesTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresSurfaceTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresInnerTemperature;
        public ushort m_engineTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_tyresPressure;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_surfaceType;
    }

    // --- Car status (one car's entry) ---

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarStatusData2018
    {
        /// <summary>
        /// 2018 offsets: five setting bytes 0-4, fuel in tank and capacity 5-12, max and idle RPM
        /// 13-16, max gears and DRS allowed 17-18.
        /// </summary>
        public byte m_tractionControl, m_antiLockBrakes, m_fuelMix, m_frontBrakeBias, m_pitLimiterStatus;
        public float m_fuelInTank, m_fuelCapacity;
        public ushort m_maxRPM, m_idleRPM;
        public byte m_maxGears, m_drsAllowed;
        /// <summary>
        /// Tyre wear at 19-22, compound at 23 and tyre damage at 24-27 are one byte each per tyre.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresWear;
        public byte m_tyreCompound;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresDamage;
        /// <summary>
        /// Six damage bytes fill 28-33, then the FIA flags as an sbyte at 34 and the ERS values at
        /// 35-51, for 52 bytes in all.
        /// </summary>
        public byte m_frontLeftWingDamage, m_frontRightWingDamage, m_rearWingDamage, m_engineDamage, m_gearBoxDamage, m_exhaustDamage;
        public sbyte m_vehicleFiaFlags;
        public float m_ersStoreEnergy;
        public byte m_ersDeployMode;
        public float m_ersHarvestedThisLapMGUK, m_ersHarvestedThisLapMGUH, m_ersDeployedThisLap;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarStatusData2019
    {
        public byte m_tractionControl, m_antiLockBrakes, m_fuelMix, m_frontBrakeBias, m_pitLimiterStatus;
        /// <summary>
        /// 2019 adds the fuel remaining laps float, so max RPM moves from offset 13 to 17.
        /// </summary>
        public float m_fuelInTank, m_fuelCapacity, m_fuelRemainingLaps;
        public ushort m_maxRPM, m_idleRPM;
        public byte m_maxGears, m_drsAllowed;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresWear;
        /// <summary>
        /// The single compound byte becomes an actual and a visual compound, one byte more.
        /// </summary>
        public byte m_actualTyreCompound, m_tyreVisualCompound;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresDamage;
        /// <summary>
        /// There is no exhaust damage byte, so 2019 ends at 56 bytes: 52 + 4 + 1 - 1.
        /// </summary>
        public byte m_frontLeftWingDamage, m_frontRightWingDamage, m_rearWingDamage, m_engineDamage, m_gearBoxDamage;
        public sbyte m_vehicleFiaFlags;
        public float m_ersStoreEnergy;
        public byte m_ersDeployMode;
        public float m_ersHarvestedThisLapMGUK, m_ersHarvestedThisLapMGUH, m_ersDeployedThisLap;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarStatusData2020
    {
        public byte m_tractionControl, m_antiLockBrakes, m_fuelMix, m_frontBrakeBias, m_pitLimiterStatus;
        public float m_fuelInTank, m_fuelCapacity, m_fuelRemainingLaps;
        public ushort m_maxRPM, m_idleRPM;
        public byte m_maxGears, m_drsAllowed;
        /// <summary>
        /// 2020 inserts the 2-byte DRS activation distance before tyre wear.
        /// </summary>
        public ushort m_drsActivationDistance;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresWear;
        /// <summary>
        /// Tyre age in laps is added after the two compounds.
        /// </summary>
        public byte m_actualTyreCompound, m_visualTyreCompound, m_tyresAgeLaps;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresDamage;
        /// <summary>
        /// A DRS fault byte sits between rear wing and engine damage, making 60 bytes: 56 + 2 + 1 +
        /// 1.
        /// </summary>
        public byte m_frontLeftWingDamage, m_frontRightWingDamage, m_rearWingDamage, m_drsFault, m_engineDamage, m_gearBoxDamage;
        public sbyte m_vehicleFiaFlags;
        public float m_ersStoreEnergy;
        public byte m_ersDeployMode;
        public float m_ersHarvestedThisLapMGUK, m_ersHarvestedThisLapMGUH, m_ersDeployedThisLap;
    }

    /// <summary>
    /// 47 bytes; wear and damage move to the car damage packet. 2022 keeps this layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarStatusData2021
    {
        /// <summary>
        /// 2021 offsets: fuel floats 5-16, RPMs 17-20, gears and DRS 21-22, activation distance
        /// 23-24, compounds and age 25-27, FIA flags 28, ERS store 29-32.
        /// </summary>
        public byte m_tractionControl, m_antiLockBrakes, m_fuelMix, m_frontBrakeBias, m_pitLimiterStatus;
        public float m_fuelInTank, m_fuelCapacity, m_fuelRemainingLaps;
        public ushort m_maxRPM, m_idleRPM;
        public byte m_maxGears, m_drsAllowed;
        public ushort m_drsActivationDistance;
        public byte m_actualTyreCompound, m_visualTyreCompound, m_tyresAgeLaps;
        public sbyte m_vehicleFiaFlags;
        public float m_ersStoreEnergy;
        public byte m_ersDeployMode;
        public float m_ersHarvestedThisLapMGUK, m_ersHarvestedThisLapMGUH, m_ersDeployedThisLap;
        /// <summary>
        /// The network paused byte at 46 is new and closes the 47 bytes.
        /// </summary>
        public byte m_networkPaused;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarStatusData2022
    {
        public byte m_tractionControl, m_antiLockBrakes, m_fuelMix, m_frontBrakeBias, m_pitLimiterStatus;
        public float m_fuelInTank, m_fuelCapacity, m_fuelRemainingLaps;
        public ushort m_maxRPM, m_idleRPM;
        public byte m_maxGears, m_drsAllowed;
        public ushort m_drsActivationDistance;
        public byte m_actualTyreCompound, m_visualTyreCompound, m_tyresAgeLaps;
        public sbyte m_vehicleFiaFlags;
        public float m_ersStoreEnergy;
        public byte m_ersDeployMode;
        public float m_ersHarvestedThisLapMGUK, m_ersHarvestedThisLapMGUH, m_ersDeployedThisLap;
        public byte m_networkPaused;
    }

    /// <summary>
    /// 55 bytes; adds the engine power outputs. 2024 and 2025 keep this layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarStatusData2023
    {
        public byte m_tractionControl, m_antiLockBrakes, m_fuelMix, m_frontBrakeBias, m_pitLimiterStatus;
        public float m_fuelInTank, m_fuelCapacity, m_fuelRemainingLaps;
        public ushort m_maxRPM, m_idleRPM;
        public byte m_maxGears, m_drsAllowed;
        public ushort m_drsActivationDistance;
        public byte m_actualTyreCompound, m_visualTyreCompound, m_tyresAgeLaps;
        public sbyte m_vehicleFiaFlags;
        /// <summary>
        /// The two power floats sit at 29-36 between the FIA flags and the ERS store, which pushes
        /// every ERS value 8 bytes later than in 2022.
        /// </summary>
        public float m_enginePowerICE, m_enginePowerMGUK;
        public float m_ersStoreEnergy;
        public byte m_ersDeployMode;
        public float m_ersHarvestedThisLapMGUK, m_ersHarvestedThisLapMGUH, m_ersDeployedThisLap;
        public byte m_networkPaused;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarStatusData2024
    {
        public byte m_tractionControl, m_antiLockBrakes, m_fuelMix, m_frontBrakeBias, m_pitLimiterStatus;
        public float m_fuelInTank, m_fuelCapacity, m_fuelRemainingLaps;
        public ushort m_maxRPM, m_idleRPM;
        public byte m_maxGears, m_drsAllowed;
        public ushort m_drsActivationDistance;
        public byte m_actualTyreCompound, m_visualTyreCompound, m_tyresAgeLaps;
        public sbyte m_vehicleFiaFlags;
        public float m_enginePowerICE, m_enginePowerMGUK;
        public float m_ersStoreEnergy;
        public byte m_ersDeployMode;
        public float m_ersHarvestedThisLapMGUK, m_ersHarvestedThisLapMGUH, m_ersDeployedThisLap;
        public byte m_networkPaused;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarStatusData2025
    {
        public byte m_tractionControl, m_antiLockBrakes, m_fuelMix, m_frontBrakeBias, m_pitLimiterStatus;
        public float m_fuelInTank, m_fuelCapacity, m_fuelRemainingLaps;
        public ushort m_maxRPM, m_idleRPM;
        public byte m_maxGears, m_drsAllowed;
        public ushort m_drsActivationDistance;
        public byte m_actualTyreCompound, m_visualTyreCompound, m_tyresAgeLaps;
        public sbyte m_vehicleFiaFlags;
        public float m_enginePowerICE, m_enginePowerMGUK;
        public float m_ersStoreEnergy;
        public byte m_ersDeployMode;
        public float m_ersHarvestedThisLapMGUK, m_ersHarvestedThisLapMGUH, m_ersDeployedThisLap;
        public byte m_networkPaused;
    }

    // --- Car setups (one car's entry) ---

    /// <summary>
    /// 41 bytes. 2019 keeps this layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarSetupData2018
    {
        /// <summary>
        /// Offsets: wing and on/off throttle bytes 0-3, camber and toe floats 4-19, suspension and
        /// anti-roll bars 20-23, ride heights, brake pressure and bias 24-27.
        /// </summary>
        public byte m_frontWing, m_rearWing, m_onThrottle, m_offThrottle;
        public float m_frontCamber, m_rearCamber, m_frontToe, m_rearToe;
        public byte m_frontSuspension, m_rearSuspension, m_frontAntiRollBar, m_rearAntiRollBar;
        public byte m_frontSuspensionHeight, m_rearSuspensionHeight, m_brakePressure, m_brakeBias;
        /// <summary>
        /// One pressure per axle at 28-35, ballast at 36 and fuel load at 37-40.
        /// </summary>
        public float m_frontTyrePressure, m_rearTyrePressure;
        public byte m_ballast;
        public float m_fuelLoad;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarSetupData2019
    {
        public byte m_frontWing, m_rearWing, m_onThrottle, m_offThrottle;
        public float m_frontCamber, m_rearCamber, m_frontToe, m_rearToe;
        public byte m_frontSuspension, m_rearSuspension, m_frontAntiRollBar, m_rearAntiRollBar;
        public byte m_frontSuspensionHeight, m_rearSuspensionHeight, m_brakePressure, m_brakeBias;
        public float m_frontTyrePressure, m_rearTyrePressure;
        public byte m_ballast;
        public float m_fuelLoad;
    }

    /// <summary>
    /// 49 bytes; one pressure per tyre. 2021 to 2023 keep this layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarSetupData2020
    {
        public byte m_frontWing, m_rearWing, m_onThrottle, m_offThrottle;
        public float m_frontCamber, m_rearCamber, m_frontToe, m_rearToe;
        public byte m_frontSuspension, m_rearSuspension, m_frontAntiRollBar, m_rearAntiRollBar;
        public byte m_frontSuspensionHeight, m_rearSuspensionHeight, m_brakePressure, m_brakeBias;
        /// <summary>
        /// Four per-tyre pressures replace the two per-axle ones, declared rear-left, rear-right,
        /// front-left, front-right, at 28-43. Ballast moves to 44 and fuel load to 45-48.
        /// </summary>
        public float m_rearLeftTyrePressure, m_rearRightTyrePressure, m_frontLeftTyrePressure, m_frontRightTyrePressure;
        public byte m_ballast;
        public float m_fuelLoad;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarSetupData2021
    {
        public byte m_frontWing, m_rearWing, m_onThrottle, m_offThrottle;
        public float m_frontCamber, m_rearCamber, m_frontToe, m_rearToe;
        public byte m_frontSuspension, m_rearSuspension, m_frontAntiRollBar, m_rearAntiRollBar;
        public byte m_frontSuspensionHeight, m_rearSuspensionHeight, m_brakePressure, m_brakeBias;
        public float m_rearLeftTyrePressure, m_rearRightTyrePressure, m_frontLeftTyrePressure, m_frontRightTyrePressure;
        public byte m_ballast;
        public float m_fuelLoad;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarSetupData2022
    {
        public byte m_frontWing, m_rearWing, m_onThrottle, m_offThrottle;
        public float m_frontCamber, m_rearCamber, m_frontToe, m_rearToe;
        public byte m_frontSuspension, m_rearSuspension, m_frontAntiRollBar, m_rearAntiRollBar;
        public byte m_frontSuspensionHeight, m_rearSuspensionHeight, m_brakePressure, m_brakeBias;
        public float m_rearLeftTyrePressure, m_rearRightTyrePressure, m_frontLeftTyrePressure, m_frontRightTyrePressure;
        public byte m_ballast;
        public float m_fuelLoad;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarSetupData2023
    {
        public byte m_frontWing, m_rearWing, m_onThrottle, m_offThrottle;
        public float m_frontCamber, m_rearCamber, m_frontToe, m_rearToe;
        public byte m_frontSuspension, m_rearSuspension, m_frontAntiRollBar, m_rearAntiRollBar;
        public byte m_frontSuspensionHeight, m_rearSuspensionHeight, m_brakePressure, m_brakeBias;
        public float m_rearLeftTyrePressure, m_rearRightTyrePressure, m_frontLeftTyrePressure, m_frontRightTyrePressure;
        public byte m_ballast;
        public float m_fuelLoad;
    }

    /// <summary>
    /// 50 bytes; adds engine braking. 2025 keeps this layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarSetupData2024
    {
        public byte m_frontWing, m_rearWing, m_onThrottle, m_offThrottle;
        public float m_frontCamber, m_rearCamber, m_frontToe, m_rearToe;
        public byte m_frontSuspension, m_rearSuspension, m_frontAntiRollBar, m_rearAntiRollBar;
        /// <summary>
        /// Engine braking is inserted at 28, so the four pressures start at 29, ballast is at 45
        /// and fuel load at 46-49.
        /// </summary>
        public byte m_frontSuspensionHeight, m_rearSuspensionHeight, m_brakePressure, m_brakeBias, m_engineBraking;
        public float m_rearLeftTyrePressure, m_rearRightTyrePressure, m_frontLeftTyrePressure, m_frontRightTyrePressure;
        public byte m_ballast;
        public float m_fuelLoad;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarSetupData2025
    {
        public byte m_frontWing, m_rearWing, m_onThrottle, m_offThrottle;
        public float m_frontCamber, m_rearCamber, m_frontToe, m_rearToe;
        public byte m_frontSuspension, m_rearSuspension, m_frontAntiRollBar, m_rearAntiRollBar;
        public byte m_frontSuspensionHeight, m_rearSuspensionHeight, m_brakePressure, m_brakeBias, m_engineBraking;
        public float m_rearLeftTyrePressure, m_rearRightTyrePressure, m_frontLeftTyrePressure, m_frontRightTyrePressure;
        public byte m_ballast;
        public float m_fuelLoad;
    }

    // --- Lap data (one car's entry) ---

    /// <summary>
    /// 41 bytes. 2019 keeps this layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LapData2018
    {
        /// <summary>
        /// All five times are floats at 0-19, followed by lap distance, total distance and safety
        /// car delta at 20-31.
        /// </summary>
        public float m_lastLapTime, m_currentLapTime, m_bestLapTime, m_sector1Time, m_sector2Time;
        public float m_lapDistance, m_totalDistance, m_safetyCarDelta;
        /// <summary>
        /// Nine status bytes at 32-40 complete the 41 bytes.
        /// </summary>
        public byte m_carPosition, m_currentLapNum, m_pitStatus, m_sector, m_currentLapInvalid, m_penalties;
        public byte m_gridPosition, m_driverStatus, m_resultStatus;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LapData2019
    {
        public float m_lastLapTime, m_currentLapTime, m_bestLapTime, m_sector1Time, m_sector2Time;
        public float m_lapDistance, m_totalDistance, m_safetyCarDelta;
        public byte m_carPosition, m_currentLapNum, m_pitStatus, m_sector, m_currentLapInvalid, m_penalties;
        public byte m_gridPosition, m_driverStatus, m_resultStatus;
    }

    /// <summary>
    /// 53 bytes; sector and best times in milliseconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LapData2020
    {
        /// <summary>
        /// 2020 keeps the last and current lap times as floats but stores sector times as ushort
        /// milliseconds, which cannot exceed 65535.
        /// </summary>
        public float m_lastLapTime, m_currentLapTime;
        public ushort m_sector1TimeInMS, m_sector2TimeInMS;
        public float m_bestLapTime;
        /// <summary>
        /// The best lap is a float time at 12, its lap number byte at 16, then its three sector
        /// times as ushorts at 17-22.
        /// </summary>
        public byte m_bestLapNum;
        public ushort m_bestLapSector1TimeInMS, m_bestLapSector2TimeInMS, m_bestLapSector3TimeInMS;
        /// <summary>
        /// Each best overall sector is a ushort time followed by a byte lap number, 3 bytes per
        /// sector and 9 in all, at 23-31.
        /// </summary>
        public ushort m_bestOverallSector1TimeInMS;
        public byte m_bestOverallSector1LapNum;
        public ushort m_bestOverallSector2TimeInMS;
        public byte m_bestOverallSector2LapNum;
        public ushort m_bestOverallSector3TimeInMS;
        public byte m_bestOverallSector3LapNum;
        public float m_lapDistance, m_totalDistance, m_safetyCarDelta;
        public byte m_carPosition, m_currentLapNum, m_pitStatus, m_sector, m_currentLapInvalid, m_penalties;
        public byte m_gridPosition, m_driverStatus, m_resultStatus;
    }

    /// <summary>
    /// 43 bytes. 2022 keeps this layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LapData2021
    {
        /// <summary>
        /// From 2021 lap times are uint milliseconds and the best-lap and best-sector fields are
        /// absent, so the entry shrinks from 53 to 43 bytes despite the new fields.
        /// </summary>
        public uint m_lastLapTimeInMS, m_currentLapTimeInMS;
        public ushort m_sector1TimeInMS, m_sector2TimeInMS;
        public float m_lapDistance, m_totalDistance, m_safetyCarDelta;
        /// <summary>
        /// A pit stop count follows pit status, and warnings and the unserved penalty counts follow
        /// the penalties byte.
        /// </summary>
        public byte m_carPosition, m_currentLapNum, m_pitStatus, m_numPitStops, m_sector, m_currentLapInvalid;
        public byte m_penalties, m_warnings, m_numUnservedDriveThroughPens, m_numUnservedStopGoPens;
        /// <summary>
        /// The pit lane timer flag at 37 and two ushort millisecond timers at 38-41 come before the
        /// serve-penalty byte at 42, the last of the 43 bytes.
        /// </summary>
        public byte m_gridPosition, m_driverStatus, m_resultStatus, m_pitLaneTimerActive;
        public ushort m_pitLaneTimeInLaneInMS, m_pitStopTimerInMS;
        public byte m_pitStopShouldServePen;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LapData2022
    {
        public uint m_lastLapTimeInMS, m_currentLapTimeInMS;
        public ushort m_sector1TimeInMS, m_sector2TimeInMS;
        public float m_lapDistance, m_totalDistance, m_safetyCarDelta;
        public byte m_carPosition, m_currentLapNum, m_pitStatus, m_numPitStops, m_sector, m_currentLapInvalid;
        public byte m_penalties, m_warnings, m_numUnservedDriveThroughPens, m_numUnservedStopGoPens;
        public byte m_gridPosition, m_driverStatus, m_resultStatus, m_pitLaneTimerActive;
        public ushort m_pitLaneTimeInLaneInMS, m_pitStopTimerInMS;
        public byte m_pitStopShouldServePen;
    }

    /// <summary>
    /// 50 bytes; sector minutes, time deltas and corner cutting warnings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LapData2023
    {
        public uint m_lastLapTimeInMS, m_currentLapTimeInMS;
        public ushort m_sector1TimeInMS;
        /// <summary>
        /// Each sector's ushort is followed by a minutes byte, so sector 1 takes 8-10 and sector 2
        /// takes 11-13.
        /// </summary>
        public byte m_sector1TimeMinutes;
        public ushort m_sector2TimeInMS;
        public byte m_sector2TimeMinutes;
        /// <summary>
        /// The gaps to the car in front and to the leader are ushort milliseconds at 14-17.
        /// </summary>
        public ushort m_deltaToCarInFrontInMS, m_deltaToRaceLeaderInMS;
        public float m_lapDistance, m_totalDistance, m_safetyCarDelta;
        public byte m_carPosition, m_currentLapNum, m_pitStatus, m_numPitStops, m_sector, m_currentLapInvalid;
        /// <summary>
        /// Warnings are split into a total and a corner cutting count, one byte more than 2022.
        /// </summary>
        public byte m_penalties, m_totalWarnings, m_cornerCuttingWarnings, m_numUnservedDriveThroughPens, m_numUnservedStopGoPens;
        public byte m_gridPosition, m_driverStatus, m_resultStatus, m_pitLaneTimerActive;
        public ushort m_pitLaneTimeInLaneInMS, m_pitStopTimerInMS;
        public byte m_pitStopShouldServePen;
    }

    /// <summary>
    /// 57 bytes; delta minute parts and the speed trap. 2025 keeps this layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LapData2024
    {
        public uint m_lastLapTimeInMS, m_currentLapTimeInMS;
        /// <summary>
        /// The sector fields are named MS and minutes parts but keep the same 3-byte shape as 2023.
        /// </summary>
        public ushort m_sector1TimeMSPart;
        public byte m_sector1TimeMinutesPart;
        public ushort m_sector2TimeMSPart;
        public byte m_sector2TimeMinutesPart;
        /// <summary>
        /// Each delta gains a minutes byte, 3 bytes apiece, at 14-16 and 17-19.
        /// </summary>
        public ushort m_deltaToCarInFrontMSPart;
        public byte m_deltaToCarInFrontMinutesPart;
        public ushort m_deltaToRaceLeaderMSPart;
        public byte m_deltaToRaceLeaderMinutesPart;
        public float m_lapDistance, m_totalDistance, m_safetyCarDelta;
        public byte m_carPosition, m_currentLapNum, m_pitStatus, m_numPitStops, m_sector, m_currentLapInvalid;
        public byte m_penalties, m_totalWarnings, m_cornerCuttingWarnings, m_numUnservedDriveThroughPens, m_numUnservedStopGoPens;
        public byte m_gridPosition, m_driverStatus, m_resultStatus, m_pitLaneTimerActive;
        public ushort m_pitLaneTimeInLaneInMS, m_pitStopTimerInMS;
        public byte m_pitStopShouldServePen;
        /// <summary>
        /// The speed trap float at 52-55 and its lap byte at 56 are appended, giving 57.
        /// </summary>
        public float m_speedTrapFastestSpeed;
        public byte m_speedTrapFastestLap;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LapData2025
    {
        public uint m_lastLapTimeInMS, m_currentLapTimeInMS;
        public ushort m_sector1TimeMSPart;
        public byte m_sector1TimeMinutesPart;
        public ushort m_sector2TimeMSPart;
        public byte m_sector2TimeMinutesPart;
        public ushort m_deltaToCarInFrontMSPart;
        public byte m_deltaToCarInFrontMinutesPart;
        public ushort m_deltaToRaceLeaderMSPart;
        public byte m_deltaToRaceLeaderMinutesPart;
        public float m_lapDistance, m_totalDistance, m_safetyCarDelta;
        public byte m_carPosition, m_currentLapNum, m_pitStatus, m_numPitStops, m_sector, m_currentLapInvalid;
        public byte m_penalties, m_totalWarnings, m_cornerCuttingWarnings, m_numUnservedDriveThroughPens, m_numUnservedStopGoPens;
        public byte m_gridPosition, m_driverStatus, m_resultStatus, m_pitLaneTimerActive;
        public ushort m_pitLaneTimeInLaneInMS, m_pitStopTimerInMS;
        public byte m_pitStopShouldServePen;
        public float m_speedTrapFastestSpeed;
        public byte m_speedTrapFastestLap;
    }

    // --- Final classification (one car's entry) ---

    /// <summary>
    /// 37 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FinalClassificationData2021
    {
        /// <summary>
        /// Offsets: six bytes 0-5, best lap in milliseconds at 6-9, total race time as an 8-byte
        /// double at 10-17.
        /// </summary>
        public byte m_position, m_numLaps, m_gridPosition, m_points, m_numPitStops, m_resultStatus;
        public uint m_bestLapTimeInMS;
        public double m_totalRaceTime;
        /// <summary>
        /// Penalty and stint counts are at 18-20. The stint arrays always take 8 slots each, at
        /// 21-28 and 29-36, whatever the count says.
        /// </summary>
        public byte m_penaltiesTime, m_numPenalties, m_numTyreStints;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] m_tyreStintsActual;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] m_tyreStintsVisual;
    }

    /// <summary>
    /// 45 bytes; adds the stint end laps. 2023 and 2024 keep this layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FinalClassificationData2022
    {
        public byte m_position, m_numLaps, m_gridPosition, m_points, m_numPitStops, m_resultStatus;
        public uint m_bestLapTimeInMS;
        public double m_totalRaceTime;
        public byte m_penaltiesTime, m_numPenalties, m_numTyreStints;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] m_tyreStintsActual;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] m_tyreStintsVisual;
        /// <summary>
        /// Stint end laps are a third 8-byte array at 37-44.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] m_tyreStintsEndLaps;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FinalClassificationData2023
    {
        public byte m_position, m_numLaps, m_gridPosition, m_points, m_numPitStops, m_resultStatus;
        public uint m_bestLapTimeInMS;
        public double m_totalRaceTime;
        public byte m_penaltiesTime, m_numPenalties, m_numTyreStints;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] m_tyreStintsActual;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] m_tyreStintsVisual;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] m_tyreStintsEndLaps;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FinalClassificationData2024
    {
        public byte m_position, m_numLaps, m_gridPosition, m_points, m_numPitStops, m_resultStatus;
        public uint m_bestLapTimeInMS;
        public double m_totalRaceTime;
        public byte m_penaltiesTime, m_numPenalties, m_numTyreStints;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] m_tyreStintsActual;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] m_tyreStintsVisual;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] m_tyreStintsEndLaps;
    }

    /// <summary>
    /// 46 bytes; adds the result reason.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FinalClassificationData2025
    {
        /// <summary>
        /// The result reason byte sits right after the result status, so the best lap time moves
        /// from offset 6 to 7 and every later field shifts by one.
        /// </summary>
        public byte m_position, m_numLaps, m_gridPosition, m_points, m_numPitStops, m_resultStatus, m_resultReason;
        public uint m_bestLapTimeInMS;
        public double m_totalRaceTime;
        public byte m_penaltiesTime, m_numPenalties, m_numTyreStints;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] m_tyreStintsActual;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] m_tyreStintsVisual;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] m_tyreStintsEndLaps;
    }

    // --- Car damage (one car's entry) ---

    /// <summary>
    /// 39 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarDamageData2021
    {
        /// <summary>
        /// Tyre wear here is a float per tyre, 16 bytes at 0-15, while the 2018-2020 status entries
        /// carried it as one byte per tyre.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_tyresWear;
        /// <summary>
        /// Tyre damage and brake damage are byte arrays at 16-19 and 20-23.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresDamage;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_brakesDamage;
        /// <summary>
        /// Six body damage bytes at 24-29, then DRS fault, gearbox and engine damage at 30-32, and
        /// six engine wear bytes at 33-38.
        /// </summary>
        public byte m_frontLeftWingDamage, m_frontRightWingDamage, m_rearWingDamage, m_floorDamage, m_diffuserDamage, m_sidepodDamage;
        public byte m_drsFault, m_gearBoxDamage, m_engineDamage;
        public byte m_engineMGUHWear, m_engineESWear, m_engineCEWear, m_engineICEWear, m_engineMGUKWear, m_engineTCWear;
    }

    /// <summary>
    /// 42 bytes; adds the ERS fault and engine blown/seized. 2023 and 2024 keep this layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarDamageData2022
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_tyresWear;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresDamage;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_brakesDamage;
        public byte m_frontLeftWingDamage, m_frontRightWingDamage, m_rearWingDamage, m_floorDamage, m_diffuserDamage, m_sidepodDamage;
        /// <summary>
        /// The ERS fault byte follows the DRS fault, moving gearbox and engine damage one byte on;
        /// engine blown and seized are appended at 40-41.
        /// </summary>
        public byte m_drsFault, m_ersFault, m_gearBoxDamage, m_engineDamage;
        public byte m_engineMGUHWear, m_engineESWear, m_engineCEWear, m_engineICEWear, m_engineMGUKWear, m_engineTCWear;
        public byte m_engineBlown, m_engineSeized;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarDamageData2023
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_tyresWear;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresDamage;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_brakesDamage;
        public byte m_frontLeftWingDamage, m_frontRightWingDamage, m_rearWingDamage, m_floorDamage, m_diffuserDamage, m_sidepodDamage;
        public byte m_drsFault, m_ersFault, m_gearBoxDamage, m_engineDamage;
        public byte m_engineMGUHWear, m_engineESWear, m_engineCEWear, m_engineICEWear, m_engineMGUKWear, m_engineTCWear;
        public byte m_engineBlown, m_engineSeized;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarDamageData2024
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_tyresWear;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresDamage;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_brakesDamage;
        public byte m_frontLeftWingDamage, m_frontRightWingDamage, m_rearWingDamage, m_floorDamage, m_diffuserDamage, m_sidepodDamage;
        public byte m_drsFault, m_ersFault, m_gearBoxDamage, m_engineDamage;
        public byte m_engineMGUHWear, m_engineESWear, m_engineCEWear, m_engineICEWear, m_engineMGUKWear, m_engineTCWear;
        public byte m_engineBlown, m_engineSeized;
    }

    /// <summary>
    /// 46 bytes; adds the tyre blisters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CarDamageData2025
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public float[] m_tyresWear;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyresDamage;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_brakesDamage;
        /// <summary>
        /// The blister array is inserted after brake damage at 24-27, so the wing damage bytes
        /// start at 28 instead of 24.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] m_tyreBlisters;
        public byte m_frontLeftWingDamage, m_frontRightWingDamage, m_rearWingDamage, m_floorDamage, m_diffuserDamage, m_sidepodDamage;
        public byte m_drsFault, m_ersFault, m_gearBoxDamage, m_engineDamage;
        public byte m_engineMGUHWear, m_engineESWear, m_engineCEWear, m_engineICEWear, m_engineMGUKWear, m_engineTCWear;
        public byte m_engineBlown, m_engineSeized;
    }

    // --- EA SPORTS WRC ---

    /// <summary>
    /// The EA SPORTS WRC "wrc" session update packet (237 bytes), the channels of its published
    /// wrc.json in order. Directions, positions and velocities are x left, y up, z forward.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct WRCCarMotionData2023
    {
        /// <summary>
        /// Offsets: packet UID 0-7, total and delta time 8-15, frame count 16-23.
        /// </summary>
        public ulong packet_uid;
        public float game_total_time, game_delta_time;
        public ulong game_frame_count;
        /// <summary>
        /// Shift light fraction and RPM range take 24-35, with the validity byte at 36.
        /// </summary>
        public float shiftlights_fraction, shiftlights_rpm_start, shiftlights_rpm_end;
        public byte shiftlights_rpm_valid;
        /// <summary>
        /// Four gear bytes at 37-40, all unsigned, unlike the sbyte gear of the F1 telemetry
        /// entries.
        /// </summary>
        public byte vehicle_gear_index, vehicle_gear_index_neutral, vehicle_gear_index_reverse, vehicle_gear_maximum;
        /// <summary>
        /// Speed and transmission speed at 41-48.
        /// </summary>
        public float vehicle_speed, vehicle_transmission_speed;
        /// <summary>
        /// Position, velocity and acceleration, three floats each, fill 49-84.
        /// </summary>
        public float vehicle_position_x, vehicle_position_y, vehicle_position_z;
        public float vehicle_velocity_x, vehicle_velocity_y, vehicle_velocity_z;
        public float vehicle_acceleration_x, vehicle_acceleration_y, vehicle_acceleration_z;
        /// <summary>
        /// The left, forward and up direction vectors follow at 85-120, as floats rather than the
        /// shorts CarMotionData uses.
        /// </summary>
        public float vehicle_left_direction_x, vehicle_left_direction_y, vehicle_left_direction_z;
        public float vehicle_forward_direction_x, vehicle_forward_direction_y, vehicle_forward_direction_z;
        public float vehicle_up_direction_x, vehicle_up_direction_y, vehicle_up_direction_z;
        /// <summary>
        /// Per-wheel floats are declared bl, br, fl, fr; hub position takes 121-136 and hub
        /// velocity 137-152.
        /// </summary>
        public float vehicle_hub_position_bl, vehicle_hub_position_br, vehicle_hub_position_fl, vehicle_hub_position_fr;
        public float vehicle_hub_velocity_bl, vehicle_hub_velocity_br, vehicle_hub_velocity_fl, vehicle_hub_velocity_fr;
        /// <summary>
        /// The cp forward speed is at 153-168 and brake temperature at 169-184.
        /// </summary>
        public float vehicle_cp_forward_speed_bl, vehicle_cp_forward_speed_br, vehicle_cp_forward_speed_fl, vehicle_cp_forward_speed_fr;
        public float vehicle_brake_temperature_bl, vehicle_brake_temperature_br, vehicle_brake_temperature_fl, vehicle_brake_temperature_fr;
        /// <summary>
        /// Engine RPM max, idle and current at 185-196, then the five driver inputs at 197-216.
        /// </summary>
        public float vehicle_engine_rpm_max, vehicle_engine_rpm_idle, vehicle_engine_rpm_current;
        public float vehicle_throttle, vehicle_brake, vehicle_clutch, vehicle_steering, vehicle_handbrake;
        /// <summary>
        /// The stage time float is at 217-220; distance and length are doubles at 221-236, ending
        /// the 237 bytes.
        /// </summary>
        public float stage_current_time;
        public double stage_current_distance, stage_length;
    }
}
