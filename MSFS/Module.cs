/*
 * Adapts a Telemetry object to the host's IModule interface: fixed strings identify the game, and
 * Init, Poll and Close forward to Telemetry's StartUp, Poll and ShutDown. Info, NewInfo and
 * IsInitialized read straight from that Telemetry instance. GetObject is the only place Options is
 * created and handed to Telemetry.
 */
using System;
using PlatformCommon.Interface;

namespace MSFS {

  internal class Module : IModule {

    /// <summary>
    /// Created in the constructor, so it is non-null before Init and the forwarding properties can
    /// be read at any time.
    /// </summary>
    Telemetry mTelemetry;

    public String Key {
      get { return "MSFS"; }
    }
    public String Name {
      get { return "MS Flight Simulator"; }
    }
    public String Description {
      get {

        return	"==Supported Games==\r\n\r\n" +
          "Microsoft Flight Simulator 9-X\r\n" +
          "Prepar3D\r\n\r\n" +
          "==Instructions==\r\n\r\n" +
          "Requires supplied support plugin files from 'MSFS_Plugin' folder.\r\n\r\n" +
          "==Automatic Method==\r\n\r\n" +
          "Use Install SimConnect SDK and Install FSX/P3D Plugin buttons below.\r\n\r\n" +
          "==Manual Method==\r\n\r\n" +
          "Step 1:\r\n" +
          "Install SimConnect Redistributable.\r\n\r\n" +
          "Step 2:\r\n" +
          "Install supplied plugin file (MSFS-PlatformOutput.dll) into '[gamepath]\\Modules' folder.\r\n\r\n" +
          "Step 3:\r\n" +
          "Install xml file (dll.xml) in the following locations:\r\n\r\n" +
          "MSFS:\r\n" +
          "C:\\Users\\[user]\\AppData\\Roaming\\Microsoft\\FSX\r\n\r\n" +
          "Pepar3D:\r\n" +
          "C:\\Users\\[user]\\AppData\\Roaming\\Lockheed Martin\\Prepar3D v2\r\n\r\n" +
          "Step 4:\r\n" +
          "Start Game Normally, a dialog box should appear, press Yes.\r\n\r\n"
        ;
      }
    }
    /// <summary>
    /// Null here and in WindowTitle, so WindowClass is the only one of the three that supplies a
    /// value.
    /// </summary>
    public String[] ProcessName {
      get { return null; }
    }
    public String[] WindowClass {
      get { return new[] {
        "FS98MAIN"
      }; }
    }
    public String[] WindowTitle {
      get { return null; }
    }

    public PlatformCommon.TelemetryInfo Info {
      get { return mTelemetry.Info; }
    }

    public PlatformCommon.TelemetryInfo NewInfo {
      get { return mTelemetry.NewInfo; }
    }

    public Boolean IsInitialized {
      get { return mTelemetry.IsInitialized; }
    }

    public Module()
    {

      mTelemetry = new Telemetry(Key);

    }

    /// <summary>
    /// The window handle is ignored; startup depends only on Telemetry opening its shared memory
    /// map.
    /// </summary>
    public void Init(IntPtr m_hWnd)
    {
      mTelemetry.StartUp();
    }

    public void Close() {
      mTelemetry.ShutDown();
    }

    public void Poll() {
      mTelemetry.Poll();
    }

    /// <summary>
    /// Each "OPTIONS" request replaces Telemetry's Options with a new instance and returns it, and
    /// any other string yields null.
    /// </summary>
    public Object GetObject(string strObject) {

      if (strObject == "OPTIONS") {
        mTelemetry.Options = new Options();
        return mTelemetry.Options;
      }

      return null;
    }
  }
}
