using System;
using System.Drawing;
using System.Windows.Forms;

namespace ForceControl
{
    /// <summary>
    /// A pop-out window showing one page; its state and position are kept in the host settings
    /// under its PageWindowType (null state: closed).
    /// </summary>
    public class PageWindow : Form
    {
        readonly ForceControlSettings stateKey, positionKey;

        public PageWindow(PageWindowType type, string title, Control page)
        {
            stateKey = type == PageWindowType.Telemetry ? ForceControlSettings.TelemetryWindowState : ForceControlSettings.InputManagerWindowState;
            positionKey = type == PageWindowType.Telemetry ? ForceControlSettings.TelemetryWindowPosition : ForceControlSettings.InputManagerWindowPosition;
            Text = title;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Bounds = new Rectangle(100, 100, 360, 640);
            if (Program.Settings.GetValue(positionKey) is Rectangle bounds && bounds.Width > 0 && bounds.Height > 0)
                Bounds = bounds;
            if (Program.Settings.GetValue(stateKey) is FormWindowState state && state != FormWindowState.Minimized)
                WindowState = state;
            page.Dock = DockStyle.Fill;
            Controls.Add(page);
            FormClosed += (s, e) => SaveState(false);
        }

        /// <summary>The main window's hotkeys work here too.</summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return (Owner is MainForm main && main.RunHotKey(keyData)) || base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>Whether the window of this type was open when the settings were saved.</summary>
        public static bool WasOpen(PageWindowType type)
        {
            return Program.Settings.GetValue(type == PageWindowType.Telemetry ? ForceControlSettings.TelemetryWindowState : ForceControlSettings.InputManagerWindowState) != null;
        }

        /// <summary>Stores the position, and the state when open (null when closed).</summary>
        public void SaveState(bool open)
        {
            Program.Settings.SetValue(stateKey, open ? (object)(WindowState == FormWindowState.Minimized ? FormWindowState.Normal : WindowState) : null, false);
            Program.Settings.SetValue(positionKey, WindowState == FormWindowState.Normal ? Bounds : RestoreBounds, false);
        }
    }
}
