/*
 * Exposes the Project CARS telemetry source through the platform's IModule interface. It creates
 * one Telemetry instance in the constructor and forwards every lifecycle call to it: Init opens
 * the shared memory, Poll refreshes Info and NewInfo, and Close releases the mapping. The module
 * is identified only by window class, since ProcessName and WindowTitle return null.
 */
using System;

using PlatformCommon;

namespace PCARS
{
	class Module : PlatformCommon.Interface.IModule
	{
		public string Key
		{
			get { return "PCARS"; }
		}

		public string Name
		{
			get { return "Project CARS"; }
		}

		public string Description
		{
			get
			{
				return "==Supported Games==\r\n\r\nProject CARS\r\nProject CARS 2\r\nAutomobilista 2" +
					"\r\n\r\n==Instructions==\r\n\r\nProject CARS:\r\n\r\nRequires 'Use Shared Memory' feature enabled in Options>Visuals>Hardware page." +
					"\r\n\r\nProject CARS 2, Automobilista 2:\r\n\r\nRequires shared memory feature enabled in Options>System page." +
					"\r\n(Both 'Project CARS 1' and 'Project CARS 2' modes supported)" +
					"\r\n\r\n\r\n\r\n \r\n";
			}
		}

		public string[] ProcessName
		{
			get { return null; }
		}

		public string[] WindowClass
		{
			get { return new string[] { "DefaultAppClassName", "DefaultMainClassName" }; }
		}

		public string[] WindowTitle
		{
			get { return null; }
		}

		Telemetry telemetry;
		public Module()
		{
			// Key is passed on so that both TelemetryInfo snapshots Telemetry creates carry this
			// module's key.
			telemetry = new Telemetry(Key);
		}

		public TelemetryInfo Info
		{
			get { return telemetry.Info; }
		}

		public TelemetryInfo NewInfo
		{
			get { return telemetry.NewInfo; }
		}

		public bool IsInitialized
		{
			get { return telemetry.IsInitialized; }
		}

		public void Init(IntPtr m_hWnd)
		{
			// Tries the first shared-memory layout and then the second; IsInitialized stays false
			// if neither map can be opened.
			telemetry.StartUp();
		}

		public void Close()
		{
			telemetry.ShutDown();
		}

		public void Poll()
		{
			// Each call reads the mapping once, then replaces Info with a new TelemetryInfo built
			// from NewInfo.
			telemetry.Poll();
		}

		public object GetObject(string strObject)
		{
			return null;
		}
	}
}
