using System;
using System.Linq;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.Interface;

namespace Platforms.Base.K01.Pages
{
    /// <summary>
    /// The live motion values: the telemetry the cueing reads, the cueing output (the pose the
    /// geometry was given and its limits), the strut positions, and each servo's drive values.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class pageMonitor : UserControl
    {
        IPlatform _platform;
        CueingManager cueing;
        GeometryManager geometry;
        BellarexServoManager servo;

        public pageMonitor(IPlatform platform)
        {
            _platform = platform;
            cueing = (CueingManager)platform.GetObject("Cueing");
            geometry = (GeometryManager)platform.GetObject("Geometry");
            servo = (BellarexServoManager)platform.GetObject("Servo");
            InitializeComponent();

            foreach (BellarexServoItem item in servo.Items)
                listServo.Items.Add(item.Name, item.Name, 0).SubItems.AddRange(Enumerable.Repeat("", columnsServo.Length - 1).ToArray());
            UpdateValues();

            Utilities.FixChildControls(this);
        }

        void SetValue(string name, string value)
        {
            ListViewItem row = listValues.Items[name];
            if (row == null)
            {
                row = listValues.Items.Add(name, name, 0);
                row.SubItems.Add("");
            }
            row.SubItems[1].Text = value;
        }

        private void timerGUI_Tick(object sender, EventArgs e)
        {
            if (Visible)
                UpdateValues();
        }

        void UpdateValues()
        {
            TelemetryInfo telemetry = (TelemetryInfo)_platform.GetObject("Telemetry");

            listValues.BeginUpdate();
            SetValue("State", (string)_platform.GetObject("StateString"));
            SetValue("Game", ModuleManager.Telemetry == null ? "" : ModuleManager.Telemetry.Name);
            if (telemetry != null)
            {
                SetValue("Telemetry On Track", telemetry.IsOnTrack.ToString());
                SetValue("Telemetry Pitch / Roll / Yaw", telemetry.Pitch.ToString("0.00") + " / " + telemetry.Roll.ToString("0.00") + " / " + telemetry.Yaw.ToString("0.00"));
                SetValue("Telemetry Lateral / Longitudinal / Vertical", telemetry.Lateral.ToString("0.00") + " / " + telemetry.Longitudinal.ToString("0.00") + " / " + telemetry.Vertical.ToString("0.00"));
                SetValue("Telemetry Speed", telemetry.Speed.ToString("0.0"));
            }
            SetValue("Cueing", (cueing.IsRunning ? "Running" : "Stopped") + (cueing.IsPaused ? ", Paused" : "") + (cueing.IsOnTrack ? ", On Track" : ""));
            GeometryInfo pose = geometry.Info;
            SetValue("Cueing Pitch / Roll / Yaw (deg)", pose.PitchDegrees.ToString("0.00") + " / " + pose.RollDegrees.ToString("0.00") + " / " + pose.YawDegrees.ToString("0.00"));
            SetValue("Cueing Heave (in)", pose.HeaveInches.ToString("0.00"));
            SetValue("Cueing Limited", (geometry.IsPitchLimited ? "Pitch " : "") + (geometry.IsRollLimited ? "Roll " : "") + (geometry.IsHeaveLimited ? "Heave " : "") + (geometry.IsStrutLimited ? "Strut" : ""));
            double[] struts = geometry.StrutPosition;
            for (int i = 0; struts != null && i < struts.Length; i++)
                SetValue("Strut " + (i + 1) + " Position (in)", struts[i].ToString("0.000"));
            listValues.EndUpdate();

            listServo.BeginUpdate();
            foreach (BellarexServoItem item in servo.Items)
            {
                BellarexServoOutput output = item.Output;
                ListViewItem row = listServo.Items[item.Name];
                string[] values =
                {
                    item.Position.ToString("0.000"),
                    (item.TargetCounts / item.CountsPerUnit).ToString("0.000"),
                    output.Velocity.ToString(),
                    output.RefError.ToString("0.000"),
                    output.DriveTemp.ToString("0.0"),
                    output.DriveIIt.ToString("0"),
                    "0x" + output.StatusWord.ToString("X4"),
                    output.ErrorCode.ToString()
                };
                for (int i = 0; i < values.Length; i++)
                    row.SubItems[i + 1].Text = values[i];
            }
            listServo.EndUpdate();
        }
    }
}
