/*
 * Reads car telemetry from the game's shared memory and turns it into TelemetryInfo snapshots.
 * StartUp opens the first known map, falls back to the second, and records in gameMode which
 * layout to decode. Poll calls PollData, which copies the whole mapped block into the matching
 * struct and fills newInfo, and then rebuilds Info from newInfo. Motion values in newInfo change
 * only when the first local velocity component changes, and position is integrated from velocity
 * between such frames. ShutDown disposes the mapping and clears the initialized state.
 */
using PlatformCommon;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;

namespace PCARS
{
	public class Telemetry
	{
		bool isInitialized = false;
		public bool IsInitialized { get { return isInitialized; } }

		TelemetryInfo info = null;
		public TelemetryInfo Info { get { return info; } }

		/// <summary>
		/// Working snapshot that PollData updates in place. It is assigned only in the constructor,
		/// so its position fields keep accumulating across frames.
		/// </summary>
		TelemetryInfo newInfo = null;
		public TelemetryInfo NewInfo { get { return newInfo; } }

		List<TelemetryInfo> lastInfos = new List<TelemetryInfo>();

		Stopwatch intervalWatch = Stopwatch.StartNew();

		/// <summary>
		/// Measures the gap between frames that carry a new velocity; it is restarted on each such
		/// frame and used to integrate position.
		/// </summary>
		Stopwatch watch;

		/// <summary>
		/// Runs from construction, and its elapsed time becomes PacketTime.
		/// </summary>
		Stopwatch packetWatch = Stopwatch.StartNew();

		MemoryMappedFile fileMap;
		MemoryMappedViewAccessor fileMapView;

		/// <summary>
		/// Set by StartUp; it selects which struct PollData decodes the mapped bytes into.
		/// </summary>
		GAMEMODE gameMode;

		/// <summary>
		/// Last decoded blocks. Marshal.SizeOf on these gives the byte count read from the map.
		/// </summary>
		PCARS.Info pCARSInfo;
		PCARS2.Info pCARS2Info;

		public Telemetry(string key)
		{
			isInitialized = false;

			info = new TelemetryInfo(key);
			newInfo = new TelemetryInfo(key);

			watch = new Stopwatch();
			watch.Start();
		}

		public void StartUp()
		{
			try
			{
				// OpenExisting throws when the named map does not exist, which moves on to the
				// second name. If both fail, gameMode is NONE, and on a fresh instance PollData
				// then only resets newInfo.
				fileMap = MemoryMappedFile.OpenExisting(PCARS.MAP_OBJECT_NAME);
				fileMapView = fileMap.CreateViewAccessor();
				gameMode = GAMEMODE.PCARS;
				isInitialized = true;
			}
			catch (Exception)
			{
				try
				{
					fileMap = MemoryMappedFile.OpenExisting(PCARS2.MAP_OBJECT_NAME);
					fileMapView = fileMap.CreateViewAccessor();
					gameMode = GAMEMODE.PCARS2;
					isInitialized = true;
				}
				catch (Exception)
				{
					gameMode = GAMEMODE.NONE;
					isInitialized = false;
				}
			}
		}

		/// <summary>
		/// lastVelocity holds the previous mLocalVelocity[0] and is the test for a new frame;
		/// lastTime holds the previous packet time in seconds.
		/// </summary>
		double lastTime;
		double lastVelocity;

		public void PollData()
		{
			try
			{
				if (fileMapView != null)
				{
					switch (gameMode)
					{
						default:
						case GAMEMODE.NONE:
							break;

						case GAMEMODE.PCARS:
							//PCARS
							//There are many ways to copy a structure but the common and preferred way is to serialize the structure and then copy it
							int pStructSize = Marshal.SizeOf(pCARSInfo);
							byte[] pByteArray = new byte[pStructSize];
							fileMapView.ReadArray(0, pByteArray, 0, pByteArray.Length);

							IntPtr pStructPointer = Marshal.AllocHGlobal(pByteArray.Length);
							Marshal.Copy(pByteArray, 0, pStructPointer, pByteArray.Length);

							pCARSInfo = (PCARS.Info)Marshal.PtrToStructure(pStructPointer, typeof(PCARS.Info));
							Marshal.FreeHGlobal(pStructPointer);
							// On track means in game and playing, with the race either not started
							// or running; every other combination is off track.
							if (pCARSInfo.mGameState == PCARS.GAMESTATE.GAME_INGAME_PLAYING
								&&
								(pCARSInfo.mRaceState == PCARS.RACESTATE.RACESTATE_NOT_STARTED || pCARSInfo.mRaceState == PCARS.RACESTATE.RACESTATE_RACING))
							{
								newInfo.IsOnTrack = true;
							}
							else
							{
								newInfo.IsOnTrack = false;
							}
							// A frame counts as new only when the first local velocity component
							// differs from the last one seen. A value that stays exactly the same,
							// for example 0 while standing still, leaves the previous motion
							// values in newInfo.
							if (lastVelocity != pCARSInfo.mLocalVelocity[0])
							{
								lastVelocity = pCARSInfo.mLocalVelocity[0];
								newInfo.PacketTime = packetWatch.ElapsedMilliseconds;

								newInfo.Pitch = pCARSInfo.mOrientation[0];
								// The yaw sign is flipped here, and the flipped yaw feeds the
								// slip-angle step below.
								newInfo.Yaw = -pCARSInfo.mOrientation[1];
								newInfo.Roll = pCARSInfo.mOrientation[2];

								newInfo.Lateral = TelemetryUtilities.MS2ToGee(pCARSInfo.mLocalAcceleration[0]);
								newInfo.Vertical = -TelemetryUtilities.MS2ToGee(pCARSInfo.mLocalAcceleration[1]);
								newInfo.Longitudinal = -TelemetryUtilities.MS2ToGee(pCARSInfo.mLocalAcceleration[2]);

								// World indices 1 and 2 are swapped, so game index 2 becomes
								// VelocityY and index 1 becomes VelocityZ. The spin values use the
								// same swap.
								newInfo.VelocityX = pCARSInfo.mWorldVelocity[0];
								newInfo.VelocityY = pCARSInfo.mWorldVelocity[2];
								newInfo.VelocityZ = pCARSInfo.mWorldVelocity[1];

								// Frames per second from the time since the last new frame, e.g.
								// 20 ms gives 50, so velocity / hertz is the distance covered in
								// that interval.
								var hertz = 1000.0 / watch.ElapsedMilliseconds;
								watch.Restart();

								// Dead reckoning: 30 m/s over a 20 ms gap (hertz 50) adds 0.6 to
								// the position. Each step adds to whatever newInfo already held.
								newInfo.PositionX += newInfo.VelocityX / hertz;
								newInfo.PositionY += newInfo.VelocityY / hertz;
								newInfo.PositionZ += newInfo.VelocityZ / hertz;

								newInfo.SpinX = pCARSInfo.mAngularVelocity[0];
								newInfo.SpinY = pCARSInfo.mAngularVelocity[2];
								newInfo.SpinZ = pCARSInfo.mAngularVelocity[1];

								newInfo.Brake = pCARSInfo.mUnfilteredBrake;
								newInfo.Throttle = pCARSInfo.mUnfilteredThrottle;
								newInfo.Clutch = pCARSInfo.mUnfilteredClutch;
								newInfo.Steering = pCARSInfo.mUnfilteredSteering;

								newInfo.RPM = pCARSInfo.mRpm;
								newInfo.Speed = pCARSInfo.mSpeed;
								// Shifts the game's gear by one, so raw -1 becomes 0 and raw 0
								// becomes 1.
								newInfo.Gear = pCARSInfo.mGear + 1;

								newInfo.WheelSpeedFL = pCARSInfo.mTyreRPS[0];
								newInfo.WheelSpeedFR = pCARSInfo.mTyreRPS[1];
								newInfo.WheelSpeedRL = pCARSInfo.mTyreRPS[2];
								newInfo.WheelSpeedRR = pCARSInfo.mTyreRPS[3];

								newInfo.SuspensionFL = pCARSInfo.mTyreY[0];
								newInfo.SuspensionFR = pCARSInfo.mTyreY[1];
								newInfo.SuspensionRL = pCARSInfo.mTyreY[2];
								newInfo.SuspensionRR = pCARSInfo.mTyreY[3];

								// The bool becomes 1.0 or 0.0.
								newInfo.ABS = Convert.ToDouble(pCARSInfo.mAntiLockActive);

								// Compares the heading (-Yaw, undoing the flip above) with the
								// travel direction, which is atan2 of the unit X and Y velocity.
								// coeff ramps the result in linearly up to a magnitude of 10; for
								// example, 5 gives 0.5.
								var velocityMagnitude = Math.Sqrt((newInfo.VelocityX * newInfo.VelocityX) + (newInfo.VelocityY * newInfo.VelocityY) + (newInfo.VelocityZ * newInfo.VelocityZ));
								var x = newInfo.VelocityX / velocityMagnitude;
								var y = newInfo.VelocityY / velocityMagnitude;
								var z = newInfo.VelocityZ / velocityMagnitude;
								var coeff = Math.Min(1.0, velocityMagnitude * 0.1);
								var slip_angle = TelemetryUtilities.SubractRadian(-newInfo.Yaw, Math.Atan2(-x, -y));
								// Slip is zeroed at magnitudes of 1 or less, and whenever the
								// angle reaches 90 degrees or more.
								if (velocityMagnitude > 1.0 && Math.Abs(slip_angle) < (Math.PI / 2.0))
									newInfo.SlipAngle = slip_angle * coeff;
								else
									newInfo.SlipAngle = 0;
							}
							break;

						case GAMEMODE.PCARS2:
							//PCARS 2/AMS2
							//There are many ways to copy a structure but the common and preferred way is to serialize the structure and then copy it
							int pStructSize2 = Marshal.SizeOf(pCARS2Info);
							byte[] pByteArray2 = new byte[pStructSize2];
							fileMapView.ReadArray(0, pByteArray2, 0, pByteArray2.Length);

							IntPtr pStructPointer2 = Marshal.AllocHGlobal(pByteArray2.Length);
							Marshal.Copy(pByteArray2, 0, pStructPointer2, pByteArray2.Length);

							pCARS2Info = (PCARS2.Info)Marshal.PtrToStructure(pStructPointer2, typeof(PCARS2.Info));
							Marshal.FreeHGlobal(pStructPointer2);

							if (pCARS2Info.mGameState == PCARS2.GAMESTATE.GAME_INGAME_PLAYING
								&&
								(pCARS2Info.mRaceState == PCARS2.RACESTATE.RACESTATE_NOT_STARTED || pCARS2Info.mRaceState == PCARS2.RACESTATE.RACESTATE_RACING))
							{
								newInfo.IsOnTrack = true;
							}
							else
							{
								newInfo.IsOnTrack = false;
							}

							// Packet time is taken in seconds and stored in milliseconds; for
							// example, 12.3456 s becomes 12346 after rounding.
							var packetSeconds = packetWatch.Elapsed.TotalSeconds;
							var packetSecondsDiff = packetSeconds - lastTime;
							lastTime = packetSeconds;
							// Uses the same new-frame test as the first layout, sharing
							// lastVelocity.
							if (lastVelocity != pCARS2Info.mLocalVelocity[0])
							{
								lastVelocity = pCARS2Info.mLocalVelocity[0];
								newInfo.PacketTime = Convert.ToInt64(packetSeconds * 1000);

								newInfo.Pitch = pCARS2Info.mOrientation[0];
								newInfo.Yaw = -pCARS2Info.mOrientation[1];
								newInfo.Roll = pCARS2Info.mOrientation[2];

								newInfo.Lateral = TelemetryUtilities.MS2ToGee(pCARS2Info.mLocalAcceleration[0]);
								newInfo.Vertical = -TelemetryUtilities.MS2ToGee(pCARS2Info.mLocalAcceleration[1]);
								newInfo.Longitudinal = -TelemetryUtilities.MS2ToGee(pCARS2Info.mLocalAcceleration[2]);

								newInfo.VelocityX = pCARS2Info.mWorldVelocity[0];
								newInfo.VelocityY = pCARS2Info.mWorldVelocity[2];
								newInfo.VelocityZ = pCARS2Info.mWorldVelocity[1];

								var hertz = 1000.0 / watch.ElapsedMilliseconds;
								watch.Restart();

								newInfo.PositionX += newInfo.VelocityX / hertz;
								newInfo.PositionY += newInfo.VelocityY / hertz;
								newInfo.PositionZ += newInfo.VelocityZ / hertz;

								newInfo.SpinX = pCARS2Info.mAngularVelocity[0];
								newInfo.SpinY = pCARS2Info.mAngularVelocity[2];
								newInfo.SpinZ = pCARS2Info.mAngularVelocity[1];

								newInfo.Brake = pCARS2Info.mUnfilteredBrake;
								newInfo.Throttle = pCARS2Info.mUnfilteredThrottle;
								newInfo.Clutch = pCARS2Info.mUnfilteredClutch;
								newInfo.Steering = pCARS2Info.mUnfilteredSteering;

								newInfo.RPM = pCARS2Info.mRpm;
								newInfo.Speed = pCARS2Info.mSpeed;
								newInfo.Gear = pCARS2Info.mGear + 1;

								newInfo.WheelSpeedFL = pCARS2Info.mTyreRPS[(int)PCARS2.Info.eWheel.eWheelINDEX_FRONT_LEFT];
								newInfo.WheelSpeedFR = pCARS2Info.mTyreRPS[(int)PCARS2.Info.eWheel.eWheelINDEX_FRONT_RIGHT];
								newInfo.WheelSpeedRL = pCARS2Info.mTyreRPS[(int)PCARS2.Info.eWheel.eWheelINDEX_REAR_LEFT];
								newInfo.WheelSpeedRR = pCARS2Info.mTyreRPS[(int)PCARS2.Info.eWheel.eWheelINDEX_REAR_RIGHT];

								newInfo.SuspensionFL = pCARS2Info.mTyreY[(int)PCARS2.Info.eWheel.eWheelINDEX_FRONT_LEFT];
								newInfo.SuspensionFR = pCARS2Info.mTyreY[(int)PCARS2.Info.eWheel.eWheelINDEX_FRONT_RIGHT];
								newInfo.SuspensionRL = pCARS2Info.mTyreY[(int)PCARS2.Info.eWheel.eWheelINDEX_REAR_LEFT];
								newInfo.SuspensionRR = pCARS2Info.mTyreY[(int)PCARS2.Info.eWheel.eWheelINDEX_REAR_RIGHT];

								newInfo.ABS = Convert.ToDouble(pCARS2Info.mAntiLockActive);

								var velocityMagnitude = Math.Sqrt((newInfo.VelocityX * newInfo.VelocityX) + (newInfo.VelocityY * newInfo.VelocityY) + (newInfo.VelocityZ * newInfo.VelocityZ));
								var x = newInfo.VelocityX / velocityMagnitude;
								var y = newInfo.VelocityY / velocityMagnitude;
								var z = newInfo.VelocityZ / velocityMagnitude;
								var coeff = Math.Min(1.0, velocityMagnitude * 0.1);
								var slip_angle = TelemetryUtilities.SubractRadian(-newInfo.Yaw, Math.Atan2(-x, -y));
								if (velocityMagnitude > 1.0 && Math.Abs(slip_angle) < (Math.PI / 2.0))
									newInfo.SlipAngle = slip_angle * coeff;
								else
									newInfo.SlipAngle = 0;
							}
							break;
					}
				}
				else
				{
					// Without a view, newInfo is cleared and marked off track on every call.
					newInfo.Reset();
                    newInfo.IsOnTrack = false;
                }
			}
			catch (Exception)
			{
				// Any exception while reading or decoding clears newInfo the same way instead of
				// propagating.
				newInfo.Reset();
                newInfo.IsOnTrack = false;
            }
		}

		public void Poll()
		{
			// Info becomes a new TelemetryInfo built from newInfo after each read, so Info always
			// reflects the latest PollData pass.
			PollData();
			info = new TelemetryInfo(newInfo);
		}

		public void ShutDown()
		{
			// The view is disposed before the map it came from. Both fields are then nulled, so
			// PollData takes its reset branch until StartUp runs again.
			fileMapView?.Dispose();
			fileMap?.Dispose();
			fileMap = null;
			fileMapView = null;
			isInitialized = false;
		}

		/// <summary>
		/// NONE is the value left when neither map could be opened.
		/// </summary>
		private enum GAMEMODE
		{
			NONE,
			PCARS,
			PCARS2
		}
	}
}
