/*
 * Declares the memory layout read from the game's shared-memory map: the state enums, the car
 * flags, the packed Info block and the per-driver ParticipantInfo entries. Info is byte-packed and
 * marshalled sequentially, so field order, types and every SizeConst must match the game's layout
 * exactly. Adding, removing or reordering a field shifts every offset after it. Telemetry copies
 * the mapped bytes and converts them into Info with Marshal.PtrToStructure.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;

namespace PCARS
{
    public static class PCARS
    {
        /// <summary>
        /// Name of the first map Telemetry.StartUp tries. It is a mutable static field, so changing
        /// it at runtime changes which map is opened.
        /// </summary>
        public static string MAP_OBJECT_NAME = "$pcars$";

        /// <summary>
        /// Values count up from zero in declaration order, so RACESTATE_RACING is 2. Telemetry
        /// treats only NOT_STARTED and RACING as on track.
        /// </summary>
        public enum RACESTATE : uint
        {
            RACESTATE_INVALID = 0,
            RACESTATE_NOT_STARTED,
            RACESTATE_RACING,
            RACESTATE_FINISHED,
            RACESTATE_DISQUALIFIED,
            RACESTATE_RETIRED,
            RACESTATE_DNF,
            RACESTATE_MAX,
        };

        /// <summary>
        /// Implicit values run from 0 to 7, and the uint base matches the four-byte field in Info.
        /// </summary>
        public enum SESSIONSTATE : uint
        {
            SESSION_INVALID = 0,
            SESSION_PRACTICE,
            SESSION_TEST,
            SESSION_QUALIFY,
            SESSION_FORMATION_LAP,
            SESSION_RACE,
            SESSION_TIME_ATTACK,
            SESSION_MAX,
        };

        /// <summary>
        /// Only GAME_INGAME_PLAYING (2) can make Telemetry set IsOnTrack; the paused, front-end and
        /// exited states always mark the car off track.
        /// </summary>
        public enum GAMESTATE : uint
        {
            GAME_EXITED = 0,
            GAME_FRONT_END = 1,
            GAME_INGAME_PLAYING = 2,
            GAME_INGAME_PAUSED = 3,
            GAME_MAX = 4,
        };

        /// <summary>
        /// Bits combine by OR; for example, headlight plus engine active gives 3. Info stores
        /// mCarFlags as a plain uint, so cast it to CARFLAGS to test bits.
        /// </summary>
        [Flags]
        public enum CARFLAGS : uint
        {
            CAR_HEADLIGHT = 1,
            CAR_ENGINE_ACTIVE = 2,
            CAR_ENGINE_WARNING = 4,
            CAR_SPEED_LIMITER = 8,
            CAR_ABS = 16,
            CAR_HANDBRAKE = 32,
        };

        /// <summary>
        /// Pack = 1 lays fields out with no padding, so offsets are plain byte sums. For example,
        /// the first five four-byte fields end at byte 20, where mViewedParticipantIndex begins.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Info
        {
            // Version number
            public uint mVersion;

            // Build version number, to be incremented for each build handed to reviewers
            public uint mBuildVersionNumber;

            // Game state
            public GAMESTATE mGameState;
            public SESSIONSTATE mSessionState;
            public RACESTATE mRaceState;

            // Participant info
            public int mViewedParticipantIndex;
            public int mNumParticipants;
            /// <summary>
            /// Always marshalled as exactly 64 ParticipantInfo entries regardless of
            /// mNumParticipants. At 100 bytes per entry, this array occupies 6400 bytes of the
            /// layout.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public ParticipantInfo[] mParticipantInfo;

            // Unfiltered input
            public float mUnfilteredThrottle;
            public float mUnfilteredBrake;
            public float mUnfilteredSteering;
            public float mUnfilteredClutch;

            // Vehicle information
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] mCarName; //char
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] mCarClassName; //char

            // Event information
            public uint mLapsInEvent;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] mTrackLocation; //char
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] mTrackVariation; //char
            public float mTrackLength;

            // timings
            public bool mLapInvalidated;
            public float mBestLapTime;
            public float mLastLapTime;
            public float mCurrentTime;
            public float mSplitTimeAhead;
            public float mSplitTimeBehind;
            public float mSplitTime;
            public float mEventTimeRemaining;
            public float mPersonalFastestLapTime;
            public float mWorldFastestLapTime;
            public float mCurrentSector1Time;
            public float mCurrentSector2Time;
            public float mCurrentSector3Time;
            public float mFastestSector1Time;
            public float mFastestSector2Time;
            public float mFastestSector3Time;
            public float mPersonalFastestSector1Time;
            public float mPersonalFastestSector2Time;
            public float mPersonalFastestSector3Time;
            public float mWorldFastestSector1Time;
            public float mWorldFastestSector2Time;
            public float mWorldFastestSector3Time;

            // flags
            public uint mHighestFlagColour; // FlagColours
            public uint mHighestFlagReason; // FlagReason

            // Pit info
            public uint mPitMode;
            public uint mPitSchedule;

            // Car state
            public uint mCarFlags;
            public float mOilTempCelsius;
            public float mOilPressureKPa;
            public float mWaterTempCelsius;
            public float mWaterPressureKPa;
            public float mFuelPressureKPa;
            public float mFuelLevel;
            public float mFuelCapacity;
            public float mSpeed;
            public float mRpm;
            public float mMaxRPM;
            public float mBrake;
            public float mThrottle;
            public float mClutch;
            public float mSteering;
            /// <summary>
            /// Telemetry adds one when copying this, so a raw 0 becomes Gear 1.
            /// </summary>
            public int mGear;
            public int mNumGears;
            public float mOdometerKM;
            public bool mAntiLockActive;
            public int mLastOpponentCollisionIndex;
            public float mLastOpponentCollisionMagnitude;
            public bool mBoostActive;
            public float mBoostAmount;

            // Motion & Device related
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] mOrientation;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] mLocalVelocity;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] mWorldVelocity;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] mAngularVelocity;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] mLocalAcceleration;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] mWorldAcceleration;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] mExtentsCentre;

            // Wheels / Tyres
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public int[] mTyreFlags;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public int[] mTerrain;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] mTyreY;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] mTyreRPS;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] mTyreSlipSpeed;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] mTyreTemp;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] mTyreGrip;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] mTyreHeightAboveGround;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] mTyreLateralStiffness;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] mTyreWear;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] mBrakeDamage;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] mSuspensionDamage;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] mBrakeTempCelsius;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] mTyreTreadTemp;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] mTyreLayerTemp;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] mTyreCarcassTemp;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] mTyreRimTemp;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] mTyreInternalAirTemp;

            // Car damage
            public uint mCrashState;
            public float mAeroDamage;
            public float mEngineDamage;

            // Weather
            public float mAmbientTemperature;
            public float mTrackTemperature;
            public float mRainDensity;
            public float mWindSpeed;
            public float mWindDirectionX;
            public float mWindDirectionY;
            public float mCloudBrightness;
        };

        /// <summary>
        /// Packed the same way as Info. With a four-byte bool, one entry is 4 + 64 + 12 + 4 + 4×4 =
        /// 100 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ParticipantInfo
        {
            public bool mIsActive;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] mName; // char
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] mWorldPosition;
            public float mCurrentLapDistance;
            public uint mRacePosition;
            public uint mLapsCompleted;
            public uint mCurrentLap;
            public int mCurrentSector;
        };
    }
}
