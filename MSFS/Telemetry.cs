/*
 * Reads a fixed-layout block from a named memory-mapped file, "SimConnect" by default, and
 * converts it into TelemetryInfo values. StartUp opens the map and a view and sets isInitialized.
 * Poll runs PollData to refill newInfo, then builds info as a new TelemetryInfo from it. ShutDown
 * disposes the view and map. When there is no view or a read throws, newInfo is reset and marked
 * off track.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using PlatformCommon;
using System.Windows.Forms;

namespace MSFS {
  public class Telemetry {
	  private bool isInitialized;
    private TelemetryInfo info;
	  private List<TelemetryInfo> lastInfos = new List<TelemetryInfo>();
    private Stopwatch watch;
    private Stopwatch intervalWatch = Stopwatch.StartNew();
    private object lockObject = new object();

    // Options
    public Options Options;

    public bool IsInitialized {
		  get { return isInitialized; }
	  }

    public TelemetryInfo Info {
      get { return info; }
    }

    public TelemetryInfo NewInfo {
      get { return newInfo; }
    }

    public Telemetry(string key) {

  	  isInitialized = false;
      info = new TelemetryInfo(key);
      newInfo = new TelemetryInfo(key);
      watch = new Stopwatch();
      watch.Start();

      // Public and read only by StartUp, so a different map name must be assigned before StartUp
      // is called.
      mGameMap = "SimConnect";

    }

    private TelemetryInfo newInfo;
    private MemoryMappedFile fileMap = null;
    private MemoryMappedViewAccessor fileMapView = null;

    public string mGameMap;
    private MSFSVehInfo vehInfo = new MSFSVehInfo();

    /// <summary>
    /// Sixteen sequential doubles with Pack = 1 give a Marshal.SizeOf of 128 bytes, which is
    /// exactly the amount PollData reads from offset 0.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MSFSVehInfo {

      public double Pitch;
      public double Roll;
      public double Yaw;

      public double Lat;
      public double Long;
      public double Altitude;

      public double AccelX;   // meters per second^2
      public double AccelY;   // meters per second^2
      public double AccelZ;   // meters per second^2

      public double VelX;
      public double VelY;
      public double VelZ;

      public double SpinX;
      public double SpinY;
      public double SpinZ;

      public double Time;   // seconds

    }

    public void StartUp() {


      try {

        // OpenExisting throws when no map with this name exists; the catch then leaves fileMapView
        // null, so PollData takes its reset branch.
        fileMap = MemoryMappedFile.OpenExisting(mGameMap);
        fileMapView = fileMap.CreateViewAccessor();
        isInitialized = true;

      } catch (Exception) {
        isInitialized = false;
      }

    }

    public void PollData() {


      try {

        if (fileMapView != null) {

          var vehSize = Marshal.SizeOf(vehInfo);

          byte[] fileBuf = new byte[vehSize];
          fileMapView.ReadArray(0, fileBuf, 0, fileBuf.Length);

          // The bytes go through an unmanaged buffer so PtrToStructure can rebuild the struct, and
          // the buffer is freed right after.
          IntPtr myPtr = Marshal.AllocHGlobal(fileBuf.Length);
          Marshal.Copy(fileBuf, 0, myPtr, fileBuf.Length);
          vehInfo = (MSFSVehInfo)Marshal.PtrToStructure(myPtr, typeof(MSFSVehInfo));
          Marshal.FreeHGlobal(myPtr);

          newInfo.PositionX = vehInfo.Lat;
          newInfo.PositionY = vehInfo.Long;
          newInfo.PositionZ = vehInfo.Altitude;

          newInfo.Pitch = -vehInfo.Pitch;
          newInfo.Roll = -vehInfo.Roll;
          // Yaw is negated and shifted by pi, e.g. a raw yaw of pi/2 gives -pi/2 + pi = pi/2, and
          // 0 gives pi.
          newInfo.Yaw = -vehInfo.Yaw + Math.PI;

	        newInfo.Lateral = TelemetryUtilities.MS2ToGee(vehInfo.AccelX);
	        newInfo.Vertical = TelemetryUtilities.MS2ToGee(vehInfo.AccelY);
	        newInfo.Longitudinal = TelemetryUtilities.MS2ToGee(vehInfo.AccelZ);

	        // Y and Z are swapped for velocity and spin, and spin is also negated.
	        newInfo.VelocityX = vehInfo.VelX;
	        newInfo.VelocityZ = vehInfo.VelY;
	        newInfo.VelocityY = vehInfo.VelZ;

	        newInfo.SpinX = -vehInfo.SpinX;
	        newInfo.SpinZ = -vehInfo.SpinY;
	        newInfo.SpinY = -vehInfo.SpinZ;

	        // Seconds to milliseconds, truncated by the cast, e.g. 12.3456 s becomes 12345.
	        newInfo.PacketTime = (long) (vehInfo.Time * 1000.0);

	        newInfo.IsOnTrack = true;

        } else {

	      	newInfo.Reset();
	        newInfo.IsOnTrack = false;

        }

      } catch (Exception) {

        newInfo.Reset();
        newInfo.IsOnTrack = false;

      }

    }

    public void Poll() {

      PollData();

		  // Create a new info, so our events are fresh.

		  info = new TelemetryInfo(newInfo);

    }

    public void ShutDown() {
      // The view is disposed before its map, and both are nulled so PollData resets and StartUp
      // can reopen them.
      fileMapView?.Dispose();
      fileMap?.Dispose();
      fileMap = null;
      fileMapView = null;
  	  isInitialized = false;
    }
  }
}
