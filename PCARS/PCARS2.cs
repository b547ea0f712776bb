/*
 * Declares the enums and sequential structs that marshal the second game's shared-memory block
 * into managed fields. Field order, types and the fixed array sizes set every byte offset, so
 * adding, removing or reordering any field shifts all later fields and garbles their values. Info
 * holds session, participant, input, timing, car and motion data, and embeds 64 copies of
 * ParticipantInfo. Both enums are declared as uint so that each one fills exactly one 4-byte slot.
 */
using System.Runtime.InteropServices;

namespace PCARS
{
    /// <summary>
    /// Layout of the second game's shared memory (Project CARS 2, Automobilista 2), as the game's
    /// published SharedMemory.h declares it with its natural alignment: bool is one byte and is
    /// padded to the next 4-byte field. Only the block up to the tyre speeds is declared; PollData
    /// reads that many bytes from offset 0 and the game's later fields are not read.
    /// </summary>
    public static class PCARS2
    {
        /// <summary>
        /// A public static field rather than a const, so any code can reassign the mapping name at
        /// run time.
        /// </summary>
        public static string MAP_OBJECT_NAME = "$pcars2$";

        /// <summary>
        /// The members count up from 0 in declaration order, so that order must match the native
        /// numbering. GAME_MAX equals the number of states before it (8).
        /// </summary>
        public enum GAMESTATE : uint
        {
            GAME_EXITED = 0,
            GAME_FRONT_END,
            GAME_INGAME_PLAYING,
            GAME_INGAME_PAUSED,
            GAME_INGAME_INMENU_TIME_TICKING,
            GAME_INGAME_RESTARTING,
            GAME_INGAME_REPLAY,
            GAME_FRONT_END_REPLAY,
            GAME_MAX,
        };

        /// <summary>
        /// Same numbering rule as GAMESTATE; RACESTATE_MAX equals the number of states before it
        /// (7).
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
        /// Worked layout: mIsActive is at 0, mName at 1–64, then 3 padding bytes. mWorldPosition is
        /// at 68, mCurrentLapDistance at 80, mRacePosition at 84, mLapsCompleted at 88, mCurrentLap
        /// at 92 and mCurrentSector at 96. That gives a 100-byte record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct ParticipantInfo
        {
            /// <summary>
            /// Without I1 the marshaler treats bool as a 4-byte Win32 BOOL, which would move every
            /// later field by 3 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.I1)]
            public bool mIsActive;
            /// <summary>
            /// mName is a raw 64-byte buffer; any conversion to text is left to the reader.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] mName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] mWorldPosition;
            public float mCurrentLapDistance;
            public uint mRacePosition;
            public uint mLapsCompleted;
            public uint mCurrentLap;
            public int mCurrentSector;
        };

        /// <summary>
        /// Worked offsets: mVersion is at 0, mGameState at 8, mRaceState at 16 and mNumParticipants
        /// at 24. mParticipantInfo then takes 64 × 100 = 6400 bytes, from 28 to 6428, and the input
        /// floats start there.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Info
        {
            /// <summary>
            /// A nested enum adds nothing to the struct's layout. Its values index the four-element
            /// wheel arrays at the end of Info.
            /// </summary>
            public enum eWheel
            {
                eWheelINDEX_FRONT_LEFT = 0,
                eWheelINDEX_FRONT_RIGHT,
                eWheelINDEX_REAR_LEFT,
                eWheelINDEX_REAR_RIGHT,
            };

            // Version number
            public uint mVersion;
            public uint mBuildVersionNumber;

            // Game states
            public GAMESTATE mGameState;
            public uint mSessionState;
            public RACESTATE mRaceState;

            // Participant info
            public int mViewedParticipantIndex;
            public int mNumParticipants;
            /// <summary>
            /// The array always marshals 64 records, whatever mNumParticipants holds.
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
            public byte[] mCarName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] mCarClassName;

            // Event information
            public uint mLapsInEvent;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] mTrackLocation;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] mTrackVariation;
            public float mTrackLength;

            // Timings
            public int mNumSectors;
            [MarshalAs(UnmanagedType.I1)]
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

            // Flags
            public uint mHighestFlagColour;
            public uint mHighestFlagReason;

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
            public int mGear;
            public int mNumGears;
            public float mOdometerKM;
            [MarshalAs(UnmanagedType.I1)]
            public bool mAntiLockActive;
            public int mLastOpponentCollisionIndex;
            public float mLastOpponentCollisionMagnitude;
            [MarshalAs(UnmanagedType.I1)]
            public bool mBoostActive;
            public float mBoostAmount;

            // Motion & device related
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

            // Wheels / tyres
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public uint[] mTyreFlags;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public uint[] mTerrain;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] mTyreY;
            /// <summary>
            /// The last declared field, so Marshal.SizeOf of Info ends after this array.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] mTyreRPS;
        };
    }
}
