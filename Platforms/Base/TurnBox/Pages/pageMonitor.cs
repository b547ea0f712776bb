/*
 * Shows the wheel device's state and the game telemetry as fixed-width text, rebuilt every 250 ms
 * by a timer. The constructor fills the label once at once instead of waiting for the first tick.
 * The device and telemetry are looked up again on every tick, so the page follows whichever module
 * is current.
 */
using System;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.Interface;

namespace Platforms.Base.TurnBox.Pages
{
    /// <summary>
    /// The wheel's live state and the telemetry that drives its ABS and fans.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class pageMonitor : UserControl
    {
        IPlatform _platform;
        Label labelState = new Label();
        Timer timerGUI = new Timer();

        public pageMonitor(IPlatform platform)
        {
            _platform = platform;

            labelState.Dock = DockStyle.Fill;
            labelState.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 10f);
            Controls.Add(labelState);

            timerGUI.Interval = 250;
            timerGUI.Tick += timerGUI_Tick;
            timerGUI.Start();
            // Called with nulls only to fill the label at once. The handler never reads its
            // arguments.
            timerGUI_Tick(null, null);
        }

        private void timerGUI_Tick(object sender, EventArgs e)
        {
            // When the platform returns no "Device", the tick leaves the previous text unchanged.
            DeviceManager device = (DeviceManager)_platform.GetObject("Device");
            if (device == null)
                return;
            // With no telemetry module, info is null. The ?. chains then yield null, so On Track,
            // ABS and Speed show empty and Game shows "".
            TelemetryInfo info = ModuleManager.Telemetry?.Info;

            // Buttons is shown in binary, padded to 8 digits, e.g. 5 becomes "00000101". The
            // column gaps line up only because the font is monospaced.
            labelState.Text =
                "Wheel        " + (device.IsConnected ? "Connected" : "Disconnected") + Environment.NewLine +
                "State        " + _platform.GetObject("StateString") + Environment.NewLine +
                "Firmware     v" + device.State.Feedback.Version + Environment.NewLine +
                "G27 Mode     " + device.IsG27Mode + Environment.NewLine +
                "Wheel X      " + device.StateG27.ReportFD.X + Environment.NewLine +
                "Pedals       " + device.StateG27.ReportFD.Y + " / " + device.StateG27.ReportFD.Z + " / " + device.StateG27.ReportFD.RZ + Environment.NewLine +
                "Buttons      " + Convert.ToString(device.StateG27.ReportFD.Buttons, 2).PadLeft(8, '0') + Environment.NewLine +
                Environment.NewLine +
                "Game         " + (ModuleManager.Telemetry == null ? "" : ModuleManager.Telemetry.Name) + Environment.NewLine +
                "On Track     " + info?.IsOnTrack + Environment.NewLine +
                "ABS          " + info?.ABS.ToString("0.00") + Environment.NewLine +
                "Speed        " + info?.Speed.ToString("0.0") + " m/s";
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is not in a components container, so it is disposed here.
            if (disposing)
                timerGUI.Dispose();
            base.Dispose(disposing);
        }
    }
}
