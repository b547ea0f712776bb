/*
 * Declares the binary layouts of versioned telemetry packets as C# structs, one per payload type
 * and year suffix, so a received byte buffer can be marshalled directly into them with the
 * System.Runtime.InteropServices marshaller. All but one struct use sequential layout with Pack =
 * 1, so fields sit back to back with no alignment padding and each byte offset matches the wire
 * format. The packet structs wrap a fixed-length array of per-car records, 20 entries in the 2018
 * and 2019 types and 22 from 2020 on, followed in some years by a few packet-level fields. Lobby
 * entries, marshal zones and overtakes are declared again for each year even where the fields
 * match the previous year, so every packet type refers only to records carrying its own suffix.
 */
using System.Runtime.InteropServices;

namespace Obdato
{
    //<--Data structures-->


    //--TELEMETRY--

    //For only players car including motion data (Telemetry with motion)
    public struct LegacyCarInfo
    {
        /// <summary>
        /// LegacyCarInfo has no StructLayout attribute, so it gets the C# default of sequential
        /// layout. Every field is a 4-byte float or a float array, so no padding appears between
        /// fields. Counting every element gives 38 floats, which is 152 bytes when marshalled.
        /// Position, Gear and Lap are also floats, so whole-number values arrive as floats and need
        /// a cast.
        /// </summary>
        public float PacketTime;
        public float LapTime;
        public float Position;
        public float LapProgress;

        /// <summary>
        /// ByValArray with SizeConst = 3 makes the marshaller copy exactly three floats inline (12
        /// bytes) instead of a pointer. The managed field is an array reference and stays null on a
        /// default-constructed struct until marshalling fills it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] WorldPosition;

        public float Speed;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] WorldVelocity;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] RollVector;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] PitchVector;

        /// <summary>
        /// These three arrays each hold four floats (16 bytes), so together they take 48
        /// consecutive bytes between PitchVector and Throttle.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public float[] SuspensionDeflection;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public float[] SuspensionVelocity;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public float[] WheelSpeed;

        /// <summary>
        /// The nine scalar floats from Throttle to RPM end the struct and take its last 36 bytes.
        /// </summary>
        public float Throttle;
        public float Steering;
        public float Brake;
        public float Clutch;
        public float Gear;
        public float Lateral;
        public float Longitudinal;
        public float Lap;
        public float RPM;
    }

    /// <summary>
    /// With Pack = 1 the three colour bytes take exactly 3 bytes, and an array of these records
    /// advances 3 bytes per entry.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LiveryColour
    {
        public byte red;
        public byte green;
        public byte blue;
    };

    /// <summary>
    /// Layout size with Pack = 1: 3 single bytes + 48-byte name + 2 bytes = 53 bytes per lobby
    /// entry.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LobbyInfoData2021
    {
        public byte m_aiControlled;
        public byte m_teamId;
        public byte m_nationality;
        /// <summary>
        /// StructLayout does not set a CharSet here, so the default ANSI setting applies and each
        /// char is marshalled as one byte. The name therefore takes 48 bytes on the wire, not 96.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public char[] m_name;
        public byte m_carNumber;
        public byte m_readyStatus;
    };

    /// <summary>
    /// Field for field the same layout as LobbyInfoData2021, 53 bytes per entry.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LobbyInfoData2022
    {
        public byte m_aiControlled;
        public byte m_teamId;
        public byte m_nationality;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public char[] m_name;
        public byte m_carNumber;
        public byte m_readyStatus;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LobbyInfoData2023
    {
        public byte m_aiControlled;
        public byte m_teamId;
        public byte m_nationality;
        /// <summary>
        /// This extra byte sits between m_nationality and m_name. It moves the name to offset 4 and
        /// grows the entry to 54 bytes. Reading a buffer with this layout through the 2021 or 2022
        /// struct would shift every field after m_nationality by one byte.
        /// </summary>
        public byte m_platform;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public char[] m_name;
        public byte m_carNumber;
        public byte m_readyStatus;
    };

    /// <summary>
    /// Same 54-byte layout as LobbyInfoData2023, including m_platform at offset 3.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LobbyInfoData2024
    {
        public byte m_aiControlled;
        public byte m_teamId;
        public byte m_nationality;
        public byte m_platform;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public char[] m_name;
        public byte m_carNumber;
        public byte m_readyStatus;
    };
    

    /// <summary>
    /// Same 54-byte layout as the 2023 and 2024 lobby entries.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LobbyInfoData2025
    {
        public byte m_aiControlled;
        public byte m_teamId;
        public byte m_nationality;
        public byte m_platform;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public char[] m_name;
        public byte m_carNumber;
        public byte m_readyStatus;
    };

    /// <summary>
    /// With Pack = 1 a zone is a 4-byte float followed by one sbyte, 5 bytes in total. Default
    /// packing would pad it to 8 bytes, so every later entry in an array of zones would drift by 3
    /// bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MarshalZone2018
    {
        public float m_zoneStart;
        /// <summary>
        /// Declared sbyte, not byte, so negative values on the wire read as negatives (range -128
        /// to 127).
        /// </summary>
        public sbyte m_zoneFlag;
    };

    /// <summary>
    /// Every year from 2018 to 2025 declares the same 5-byte zone layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MarshalZone2019
    {
        public float m_zoneStart;
        public sbyte m_zoneFlag;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MarshalZone2020
    {
        public float m_zoneStart;
        public sbyte m_zoneFlag;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MarshalZone2021
    {
        public float m_zoneStart;
        public sbyte m_zoneFlag;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MarshalZone2022
    {
        public float m_zoneStart;
        public sbyte m_zoneFlag;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MarshalZone2023
    {
        public float m_zoneStart;
        public sbyte m_zoneFlag;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MarshalZone2024
    {
        public float m_zoneStart;
        public sbyte m_zoneFlag;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MarshalZone2025
    {
        public float m_zoneStart;
        public sbyte m_zoneFlag;
    };

    /// <summary>
    /// Two single-byte vehicle indices, 2 bytes per record with Pack = 1, so each index can range
    /// only from 0 to 255.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Overtake2023
    {
        public byte overtakingVehicleIdx;
        public byte beingOvertakenVehicleIdx;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Overtake2024
    {
        public byte overtakingVehicleIdx;
        public byte beingOvertakenVehicleIdx;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Overtake2025
    {
        public byte overtakingVehicleIdx;
        public byte beingOvertakenVehicleIdx;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarDamageData2021
    {
        /// <summary>
        /// The array always marshals 22 damage records in sequence, so the packet's size is 22
        /// times the size of one CarDamageData2021.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarDamageData2021[] m_carDamageData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarDamageData2022
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarDamageData2022[] m_carDamageData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarDamageData2023
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarDamageData2023[] m_carDamageData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarDamageData2024
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarDamageData2024[] m_carDamageData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarDamageData2025
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarDamageData2025[] m_carDamageData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarSetupData2018
    {
        /// <summary>
        /// The 2018 and 2019 setup packets hold 20 records, and the 2020 and later types hold 22. A
        /// buffer read with the wrong year's struct would misplace every record after the first.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public CarSetupData2018[] m_carSetups;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarSetupData2019
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public CarSetupData2019[] m_carSetups;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarSetupData2020
    {
        /// <summary>
        /// From 2020 the setup array grows to 22 entries and stays at that length through 2025.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarSetupData2020[] m_carSetups;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarSetupData2021
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarSetupData2021[] m_carSetups;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarSetupData2022
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarSetupData2022[] m_carSetups;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarSetupData2023
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarSetupData2023[] m_carSetups;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarSetupData2024
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarSetupData2024[] m_carSetups;

        /// <summary>
        /// This float follows the 22 setup records directly, so its offset is 22 times the size of
        /// one CarSetupData2024. The 2025 packet adds the same trailing field.
        /// </summary>
        public float m_nextFrontWingValue;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarSetupData2025
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarSetupData2025[] m_carSetups;

        public float m_nextFrontWingValue;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarStatusData2018
    {
        /// <summary>
        /// The status array holds 20 records in the 2018 and 2019 packets and 22 from 2020 on,
        /// matching the setup and lap packets of the same years.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public CarStatusData2018[] m_carStatusData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarStatusData2019
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public CarStatusData2019[] m_carStatusData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarStatusData2020
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarStatusData2020[] m_carStatusData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarStatusData2021
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarStatusData2021[] m_carStatusData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarStatusData2022
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarStatusData2022[] m_carStatusData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarStatusData2023
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarStatusData2023[] m_carStatusData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarStatusData2024
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarStatusData2024[] m_carStatusData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarStatusData2025
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarStatusData2025[] m_carStatusData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarTelemetryData2018
    {
        /// <summary>
        /// 20 telemetry records, followed directly by a 4-byte unsigned field with no padding
        /// because of Pack = 1.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public CarTelemetryData2018[] m_carTelemetryData;
        /// <summary>
        /// Read as an unsigned 32-bit value, so all 32 bits are kept without sign extension.
        /// </summary>
        public uint m_buttonStatus;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarTelemetryData2019
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public CarTelemetryData2019[] m_carTelemetryData;
        public uint m_buttonStatus;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarTelemetryData2020
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarTelemetryData2020[] m_carTelemetryData;
        public uint m_buttonStatus;
        /// <summary>
        /// The 2020 packet adds three single bytes after m_buttonStatus, making the data after the
        /// car array 7 bytes long (4 + 1 + 1 + 1).
        /// </summary>
        public byte m_mfdPanelIndex;
        public byte m_mfdPanelIndexSecondaryPlayer;
        /// <summary>
        /// Declared signed, unlike the two panel bytes before it, so negative values survive
        /// marshalling.
        /// </summary>
        public sbyte m_suggestedGear;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarTelemetryData2021
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarTelemetryData2021[] m_carTelemetryData;
        //uint no longer present
        public byte m_mfdPanelIndex;
        /// <summary>
        /// With no 4-byte field before it, m_mfdPanelIndex begins right after the 22-record array,
        /// and the data after the array is 3 bytes.
        /// </summary>
        public byte m_mfdPanelIndexSecondaryPlayer;
        public sbyte m_suggestedGear;
    };


    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarTelemetryData2022
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarTelemetryData2022[] m_carTelemetryData;
        /// <summary>
        /// Same trailing 3 bytes as the 2021 telemetry packet.
        /// </summary>
        public byte m_mfdPanelIndex;
        public byte m_mfdPanelIndexSecondaryPlayer;
        public sbyte m_suggestedGear;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarTelemetryData2023
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarTelemetryData2023[] m_carTelemetryData;
        /// <summary>
        /// Same trailing 3 bytes as the 2021 and 2022 telemetry packets.
        /// </summary>
        public byte m_mfdPanelIndex;
        public byte m_mfdPanelIndexSecondaryPlayer;
        public sbyte m_suggestedGear;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarTelemetryData2024
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarTelemetryData2024[] m_carTelemetryData;
        //m_buttonStatus removed
        public byte m_mfdPanelIndex;
        /// <summary>
        /// The 2024 and 2025 telemetry packets keep the same trailing three bytes as 2021 to 2023.
        /// </summary>
        public byte m_mfdPanelIndexSecondaryPlayer;
        public sbyte m_suggestedGear;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketCarTelemetryData2025
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public CarTelemetryData2025[] m_carTelemetryData;
        public byte m_mfdPanelIndex;
        public byte m_mfdPanelIndexSecondaryPlayer;
        public sbyte m_suggestedGear;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketEventData2018
    {
        /// <summary>
        /// Only the 4-byte code is declared, so marshalling into this struct reads exactly 4 bytes
        /// and ignores any bytes that follow in the buffer. The same 4-byte layout repeats for
        /// every year through 2025.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] m_eventStringCode;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketEventData2019
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] m_eventStringCode;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketEventData2020
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] m_eventStringCode;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketEventData2021
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] m_eventStringCode;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketEventData2022
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] m_eventStringCode;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketEventData2023
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] m_eventStringCode;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketEventData2024
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] m_eventStringCode;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketEventData2025
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] m_eventStringCode;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketFinalClassificationData2021
    {
        /// <summary>
        /// m_numCars sits at offset 0, and because of Pack = 1 the classification array starts at
        /// offset 1.
        /// </summary>
        public byte m_numCars;
        /// <summary>
        /// The marshaller always copies all 22 records, whatever value m_numCars holds.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public FinalClassificationData2021[] m_classificationData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketFinalClassificationData2022
    {
        public byte m_numCars;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public FinalClassificationData2022[] m_classificationData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketFinalClassificationData2023
    {
        public byte m_numCars;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public FinalClassificationData2023[] m_classificationData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketFinalClassificationData2024
    {
        public byte m_numCars;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public FinalClassificationData2024[] m_classificationData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketFinalClassificationData2025
    {
        public byte m_numCars;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public FinalClassificationData2025[] m_classificationData;
    };

    // packets

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketLapData2018
    {
        /// <summary>
        /// Lap packets for 2018 and 2019 carry 20 records, and those from 2020 on carry 22.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public LapData2018[] m_lapData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketLapData2019
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public LapData2019[] m_lapData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketLapData2020
    {
        /// <summary>
        /// From 2020 the lap array grows to 22 entries, and the 2020 and 2021 packets hold nothing
        /// but the array.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public LapData2020[] m_lapData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketLapData2021
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public LapData2021[] m_lapData;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketLapData2022
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public LapData2022[] m_lapData;
        /// <summary>
        /// From 2022 two single-byte car indices follow the lap array, adding 2 bytes after the 22
        /// records. The 2023 to 2025 packets keep this layout.
        /// </summary>
        public byte m_timeTrialPBCarIdx;
        public byte m_timeTrialRivalCarIdx;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketLapData2023
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public LapData2023[] m_lapData;
        public byte m_timeTrialPBCarIdx;
        public byte m_timeTrialRivalCarIdx;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketLapData2024
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public LapData2024[] m_lapData;
        public byte m_timeTrialPBCarIdx;
        public byte m_timeTrialRivalCarIdx;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketLapData2025
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public LapData2025[] m_lapData;
        public byte m_timeTrialPBCarIdx;
        public byte m_timeTrialRivalCarIdx;

    }
}
