/*
 * Connects the Supermodel emulator to the PlatformCommon module interface. It names the emulator
 * process to look for and passes every lifecycle call and telemetry read to one Telemetry instance
 * built in the constructor, so the delegating properties can be read before Init.
 */
using System;

namespace Supermodel
{
  internal class Module : PlatformCommon.Interface.IModule
  {
    /// <summary>
    /// Assigned in the constructor and never replaced, so it is not null once the object exists.
    /// </summary>
    private Telemetry telemetry = null;

    public string Key
    {
      get
      {
        // The constructor also passes this key to Telemetry, which gives it to both TelemetryInfo
        // objects it creates.
        return "MODEL3";
      }
    }

    public string Name
    {
      get
      {
        return "SEGA Model 3";
      }
    }

    public string Description
    {
      get
      {
        return "==Supported Games==\r\n\r\nSupermodel Emulator:\r\nDaytona USA 2 - Power Edition\r\nSega Rally 2\r\n\r\n==Instructions==\r\n\r\nNo special instructions.\r\n\r\n";
      }
    }

    public string[] ProcessName
    {
      get
      {
        // Telemetry hands this array to ProcessMemory.Find, both at start-up and when it retries
        // after losing the process.
        return new string[] { "Supermodel" };
      }
    }

    public string[] WindowClass
    {
      get
      {
        return null;
      }
    }

    public string[] WindowTitle
    {
      get
      {
        return null;
      }
    }

    public PlatformCommon.TelemetryInfo Info
    {
      get
      {
        return telemetry.Info;
      }
    }

    public PlatformCommon.TelemetryInfo NewInfo
    {
      get
      {
        return telemetry.NewInfo;
      }
    }

    public bool IsInitialized
    {
      get
      {
        return telemetry.IsInitialized;
      }
    }

    public Module()
    {
      telemetry = new Telemetry(this, Key);
    }

    /// <summary>
    /// The window handle is not used; Init only starts the process search.
    /// </summary>
    public void Init(IntPtr m_hWnd)
    {
      telemetry.StartUp();
    }

    public void Close()
    {
      telemetry.ShutDown();
    }

    public void Poll()
    {
      telemetry.Poll();
    }

    /// <summary>
    /// Each "OPTIONS" request replaces telemetry.Options with a new instance, which PollData then
    /// feeds status text; any other name returns null.
    /// </summary>
    public object GetObject(string strObject)
    {
      if (strObject == "OPTIONS")
      {
        telemetry.Options = new Options();
        return telemetry.Options;
      }

      return null;
    }
  }
}
