/*
 * Reads a running game's memory to fill a TelemetryInfo with motion, engine and wheel data. Poll
 * throttles PollData to one run per 10 ms, then copies newInfo into info so callers read a
 * separate snapshot. PollData first finds two code patterns in unityplayer.dll to lock base
 * pointers, then every 5 seconds follows pointer chains from them to cached addresses. Each later
 * poll reads values at those addresses. StartUp and a lost process clear the lock so the patterns
 * are searched again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Media.Media3D;

using PlatformCommon;
using PlatformCommon.Interface;
using PlatformCommon.ProcessMemory;
using static PlatformCommon.ProcessMemory.ProcessMath;
using static PlatformCommon.TelemetryUtilities;

namespace Drift21
{
	public class Telemetry
	{
		/// <summary>
		/// Pack = 1 with sequential layout lets Get&lt;RTCarInfo&gt; map these fields straight onto
		/// the bytes read at resultPhys + 0x90. Field order and size set each offset, so removing
		/// Unk1 or Unk2 would shift Vel and Spn.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
		public struct RTCarInfo
		{
			public Quaternionf Quat;
			public Vector4f Pos;
			public Vector4f Unk1;
			public Vector4f Unk2;
			public Vector4f Vel;
			public Vector4f Spn;
		};

		public Options Options;

		private IModule _module;
		private bool isInitialized;

		/// <summary>
		/// This property must be implemented per the interface.
		/// This property returns whether the module has been successfully initialised.
		/// </summary>
		public bool IsInitialized
		{
			get { return isInitialized; }
		}

		private bool patched = false;
		/// <summary>
		/// Set only once both patterns resolve. It is cleared by StartUp and whenever the process
		/// is not running.
		/// </summary>
		private bool pointerLocked = false;

		private long dataPointer = 0;
		private long physPointer = 0;

		/// <summary>
		/// Addresses found by walking the pointer chains. They are kept between polls and refreshed
		/// every 5 seconds.
		/// </summary>
		private long resultTime = 0;
		private long resultPhys = 0;
		private long resultData = 0;
		private long resultSpd = 0;
		private long resultWheel = 0;

		private Stopwatch findWatch = Stopwatch.StartNew();
		private Stopwatch intervalWatch = Stopwatch.StartNew();
		private Stopwatch packetWatch = Stopwatch.StartNew();
		/// <summary>
		/// Started at construction, so the first chain walk happens only after 5 seconds. Until
		/// then resultPhys stays 0 and PollData returns early.
		/// </summary>
		private Stopwatch resultWatch = Stopwatch.StartNew();
		/// <summary>
		/// Measures how long the game's session time has stayed unchanged.
		/// </summary>
		private Stopwatch sessionWatch = Stopwatch.StartNew();
		/// <summary>
		/// Throttles PollData in Poll to at most one run per 10 ms.
		/// </summary>
		private Stopwatch afterWatch = Stopwatch.StartNew();
		private Stopwatch watch;

		private List<TelemetryInfo> lastInfo = new List<TelemetryInfo>();

		private TelemetryInfo info;
		/// <summary>
		/// This returns the last telemetry info polled from the source.
		/// This property must be implemented per the interface.
		/// </summary>
		public TelemetryInfo Info
		{
			get { return info; }
		}

		private TelemetryInfo newInfo;
		public TelemetryInfo NewInfo
		{
			get { return newInfo; }
		}

		private Vector3D lastVelocity;

		private RTCarInfo carInfo;

		private string ptrSearch = string.Empty;

		private double sessionTimeLast;

		//Watch to count time since last update
		private double watchTimeLast;

		/// <summary>
		/// The constructor takes the owning module and a key and creates the telemetry info objects.
		/// This constructor must be present.
		/// </summary>

		public Telemetry(IModule module, string key)
		{
			this._module = module;
			this.info = new TelemetryInfo(key);
			this.newInfo = new TelemetryInfo(key);
			this.watch = new Stopwatch();
			this.watch.Start();
		}

		/// <summary>
		/// Attempts to initialise the telemetry source by looking for the game process.
		/// This method must be present.
		/// </summary>

		public void StartUp()
		{
			try
			{
				patched = false;
				pointerLocked = false;

				ProcessMemory.Find(_module.ProcessName);

				isInitialized = true;
			}
			catch (Exception ex)
			{
				isInitialized = false;
			}
		}

		/// <summary>
		/// Marks the telemetry source as no longer initialised.
		/// This method must be present.
		/// </summary>

		public void ShutDown()
		{
			try
			{ 
				isInitialized = false;
			}
			catch
			{
				// Exception occured when shutting down the telemetry system.
			}
		}

		/// <summary>
		/// Reads telemetry data from the game's process memory and stores it.
		/// This method must be present.
		/// </summary>

		public void PollData()
		{
			string infoString = string.Empty;

			if (ProcessMemory.IsRunning)
			{
				infoString += "Process: Found" + Environment.NewLine;

				try
				{
					var elapsedSinceLastPoll = watch.Elapsed.TotalSeconds - watchTimeLast;
					watchTimeLast = watch.Elapsed.TotalSeconds;

					infoString += "Pointer Locked: " + pointerLocked + Environment.NewLine;

					//PreparingPointers
					if (!pointerLocked)
					{
						string dataSearch = "48 8B 3D ? ? ? ? 48 63 D9 E8";
						string physSearch = "75 13 48 8B 0D ? ? ? ? 49 8B D0";

						var physPattern = ProcessMemory.FindKey(physSearch, "unityplayer.dll", -1);
						if (physPattern > 0)
						{
							// The pattern is 2 + 3 bytes of opcode followed by a 4-byte
							// displacement, so the instruction ends 9 bytes in. The target is that
							// end plus the displacement: for a pattern at 0x1000, the displacement
							// is read at 0x1005 and the pointer is 0x1009 + disp.
							var physRel = physPattern + 9;
							physPointer = physRel + ProcessMemory.GetInt(physRel - 4);

							var dataPattern = ProcessMemory.FindKey(dataSearch, "unityplayer.dll", -1);
							if (dataPattern > 0)
							{
								// Here the opcode is 3 bytes and the displacement 4, so the
								// instruction ends 7 bytes after the pattern and the displacement
								// sits at +3.
								var dataRel = dataPattern + 7;
								dataPointer = dataRel + ProcessMemory.GetInt(dataRel - 4);
								pointerLocked = true;
							}
						}
					}
					else
					{
						// The pointer chains are walked again every 5 seconds, so addresses that
						// move are picked up without a fresh pattern search.
						if (resultWatch.Elapsed.TotalSeconds > 5)
						{
							var physPtrLvl1 = ProcessMemory.GetLong(physPointer);
							var physPtrLvl2 = ProcessMemory.GetLong(physPtrLvl1 + 0xD0);
							var physPtrLvl3 = ProcessMemory.GetLong(physPtrLvl2 + 0x8);
							resultPhys = ProcessMemory.GetLong(physPtrLvl3 + 0x10);

							var mainPtrLvl1 = ProcessMemory.GetLong(dataPointer);
							var mainPtrLvl2 = ProcessMemory.GetLong(mainPtrLvl1 + 0x8);
							var mainPtrLvl3 = ProcessMemory.GetLong(mainPtrLvl2 + 0x10);
							var mainPtrLvl4 = ProcessMemory.GetLong(mainPtrLvl3 + 0x28);
							var mainPtrLvl5 = ProcessMemory.GetLong(mainPtrLvl4 + 0x88);
							resultData = ProcessMemory.GetLong(mainPtrLvl5 + 0x28);

							var progressPtrLvl1 = ProcessMemory.GetLong(mainPtrLvl4 + 0xD0);
							resultTime = progressPtrLvl1;

							// The wheel chain starts from the same pointer stored in resultTime.
							var wheelPtrLvl1 = ProcessMemory.GetLong(progressPtrLvl1 + 0x58);
							var wheelPtrLvl2 = ProcessMemory.GetLong(wheelPtrLvl1 + 0x18);
							var wheelPtrLvl3 = ProcessMemory.GetLong(wheelPtrLvl2 + 0x20);
							resultWheel = ProcessMemory.GetLong(wheelPtrLvl3 + 0x10);

							ptrSearch = string.Empty;
							ptrSearch += "Main Pointer: " + resultData.ToString("X") + Environment.NewLine;
							ptrSearch += "Phys Pointer: " + resultPhys.ToString("X") + Environment.NewLine;

							resultWatch.Restart();
						}

						infoString += ptrSearch;

						// A zero physics address means the chains are not resolved yet. The status
						// text is still sent before returning.
						if (resultPhys == 0)
						{
							if (Options != null)
								Options.UpdateData(infoString);
							return;
						}

						var offsetSession = resultTime + 0x118;
						var sessionTime = ProcessMemory.GetFloat(offsetSession);

						var isOnTrack = true;
						// If session time has not advanced for over 1 second the car is treated as
						// off track. Any change restarts the timer.
						if (sessionTime == sessionTimeLast)
						{
							if (sessionWatch.Elapsed.TotalSeconds > 1)
								isOnTrack = false;
						}
						else
						{
							sessionWatch.Restart();
						}

						// A nonzero byte here is read as paused.
						var notPaused = !Convert.ToBoolean(ProcessMemory.GetByte(resultTime + 0x13D));
						newInfo.IsOnTrack = isOnTrack && notPaused;
						
						var timeStep = sessionTime - sessionTimeLast;
						sessionTimeLast = sessionTime;

						// Use float time from game since clock() has too big of an interval
						newInfo.PacketTime = (long)(sessionTime * 1000);

						// Skip result if timestep is zero
						if (timeStep == 0)
						{
							if (Options != null)
								Options.UpdateData(infoString);
							return;
						}

						// Get car physics info
						var offsetPhys = resultPhys + 0x90;
						carInfo = ProcessMemory.Get<RTCarInfo>(offsetPhys);

						// Rotation
						var rpy = new Vector3f();
						// Euler angles use the yzx sequence. Roll, pitch and yaw take Y, X and Z
						// negated.
						quaternion2Euler(carInfo.Quat, ref rpy, RotSeq.yzx);
						newInfo.Roll = -rpy.Y;
						newInfo.Pitch = -rpy.X;
						newInfo.Yaw = -rpy.Z;

						// Position
						newInfo.PositionX = carInfo.Pos.X;
						newInfo.PositionY = carInfo.Pos.Y;
						newInfo.PositionZ = carInfo.Pos.Z;

						newInfo.VelocityX = carInfo.Vel.X;
						// Game Y and Z are swapped here, and in the spin values below.
						newInfo.VelocityY = carInfo.Vel.Z;
						newInfo.VelocityZ = carInfo.Vel.Y;

						// Angular velocity / rad per sec
						newInfo.SpinX = -carInfo.Spn.X;
						newInfo.SpinY = -carInfo.Spn.Z;
						newInfo.SpinZ = -carInfo.Spn.Y;

						// Velocity change divided by the game time step. Example: 10 to 12 m/s
						// over 0.02 s gives 100 m/s². The first frame compares against a zero
						// lastVelocity.
						var acceleration = (carInfo.Vel.ToVector3D() - lastVelocity) / timeStep;
						lastVelocity = carInfo.Vel.ToVector3D();

						// G force
						var gForceTransform = new Transform3DGroup();
						// The group first translates by the world acceleration, then rotates by
						// the inverse of the car's orientation. The matrix offset is therefore the
						// acceleration in the car's own frame.
						var rotation = carInfo.Quat.ToQuaternion();
						rotation.Invert();
						var rotationNeg = new QuaternionRotation3D(rotation);
						gForceTransform.Children.Clear();
						gForceTransform.Children.Add(new TranslateTransform3D(acceleration));
						gForceTransform.Children.Add(new RotateTransform3D(rotationNeg));

						// The offsets pass through MS2ToGee. Lateral takes the negated X offset,
						// longitudinal Z and vertical Y.
						newInfo.Lateral = -MS2ToGee(gForceTransform.Value.OffsetX);
						newInfo.Longitudinal = MS2ToGee(gForceTransform.Value.OffsetZ);
						newInfo.Vertical = MS2ToGee(gForceTransform.Value.OffsetY);

						var vehData = resultData;

						newInfo.RPM = ProcessMemory.GetFloat(vehData + 0x100);
						// The game stores the gear from 0, so a stored 0 is reported as gear 1.
						newInfo.Gear = ProcessMemory.GetInt(vehData + 0xF4) + 1; // Base 0
						// Speed is the length of the velocity vector in the same units as Vel.
						newInfo.Speed = lastVelocity.Length;

						// Wheels from FL to RR with steps 0x10
						newInfo.WheelSpeedFL = ProcessMemory.GetFloat(resultWheel + 0x20);
						// Per-wheel values are 0x10 apart: FL at +0x20, FR +0x30, RL +0x40, RR
						// +0x50.
						newInfo.WheelSpeedFR = ProcessMemory.GetFloat(resultWheel + 0x20 + 0x10);
						newInfo.WheelSpeedRL = ProcessMemory.GetFloat(resultWheel + 0x20 + 0x20);
						newInfo.WheelSpeedRR = ProcessMemory.GetFloat(resultWheel + 0x20 + 0x30);

						const double extraMultiplier = 0.001;

						// Suspension floats sit at +0x2C with the same 0x10 stride. The 0.001
						// factor turns, for example, 150 into 0.15.
						newInfo.SuspensionFL = ProcessMemory.GetFloat(resultWheel + 0x2C) * extraMultiplier;
						newInfo.SuspensionFR = ProcessMemory.GetFloat(resultWheel + 0x2C + 0x10) * extraMultiplier;
						newInfo.SuspensionRL = ProcessMemory.GetFloat(resultWheel + 0x2C + 0x20) * extraMultiplier;
						newInfo.SuspensionRR = ProcessMemory.GetFloat(resultWheel + 0x2C + 0x30) * extraMultiplier;
					}
				}
				catch(Exception e)
				{
					// Any failed read clears all of newInfo and marks the car off track for this
					// poll.
					newInfo.Reset();
					newInfo.IsOnTrack = false;
				}
			}
			else
			{
				infoString += "Process: Not Found" + Environment.NewLine;

				//search for new process every so often
				if (findWatch.Elapsed.TotalSeconds > 1.0)
				{
					// Looks for the process again at most once per second.
					ProcessMemory.Find(_module.ProcessName);
					findWatch.Restart();
				}

				//clear all stored stuff
				patched = false;
				pointerLocked = false;

				newInfo.IsOnTrack = false;
			}
			
			if (Options != null)
				Options.UpdateData(infoString);
		}

		public void Poll()
		{
			if (afterWatch.Elapsed.TotalMilliseconds >= 10)
			{
				PollData();
				afterWatch.Restart();
			}

			// Runs on every call, even when PollData was skipped, so info always gets a fresh copy
			// of the latest newInfo.
			info = new TelemetryInfo(newInfo);
		}
	}
}
