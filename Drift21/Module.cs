using System;

using PlatformCommon;
using PlatformCommon.Interface;

namespace Drift21
{
	/// <summary>
	/// This class is part 1 of the required implementation for modular support.
	/// This must be in every module.
	/// </summary>
	class Module : IModule
	{
		// This class represents the main component of the module.
		// It must extend IModule.
		// It must provide ProcessName, Key, Name, and Description properties.
		// It must implement Poll(), Init(), and Close() methods.
		private Telemetry telemetry;

		public string Key
		{
			get { return "DRIFT21"; }
		}

		public string Name
		{
			get { return "Drift21"; }
		}

		public string Description
		{
			get { return "==Supported Games==\r\n\r\nDrift21\r\n\r\n==Instructions==\r\n\r\nNo special instructions.\r\n\r\n"; }
		}

		public string[] ProcessName
		{
			get { return new string[] { "Drift21" }; }
		}

		public string[] WindowClass
		{
			get { return null; }
		}

		public string[] WindowTitle
		{
			get { return null; }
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

		/// <summary>
		/// Telemetry is created here rather than in Init, because Info, NewInfo and IsInitialized
		/// read it and would throw before Init otherwise.
		/// </summary>
		public Module()
		{
			telemetry = new Telemetry(this, Key);
		}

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
		/// Each "OPTIONS" request builds a new Options and hands it to telemetry, so status text
		/// goes only to the most recently returned object.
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
