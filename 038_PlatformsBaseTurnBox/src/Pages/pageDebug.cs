using System;
using System.Linq;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.Interface;

namespace Platforms.Base.TurnBox.Pages
{
    /// <summary>
    /// The poll loop's timing and the platform's log.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class pageDebug : UserControl
    {
        IPlatform _platform;
        Label labelPerformance = new Label();
        ListBox listLog = new ListBox();
        Timer timerGUI = new Timer();
        LogItem lastShown;

        public pageDebug(IPlatform platform)
        {
            _platform = platform;

            labelPerformance.Dock = DockStyle.Top;
            listLog.Dock = DockStyle.Fill;
            listLog.IntegralHeight = false;
            Controls.Add(listLog);
            Controls.Add(labelPerformance);

            timerGUI.Interval = 500;
            timerGUI.Tick += timerGUI_Tick;
            timerGUI.Start();
            timerGUI_Tick(null, null);
        }

        private void timerGUI_Tick(object sender, EventArgs e)
        {
            PerformanceManager performance = (PerformanceManager)_platform.GetObject("Performance");
            LogManager log = (LogManager)_platform.GetObject("Log");

            if (performance != null)
                labelPerformance.Text = "Main poll: " + performance.Get("Main").Average.ToString("0.000") + " ms";

            var items = log.Items;
            if (items.Count > 0 && items[items.Count - 1] != lastShown)
            {
                lastShown = items[items.Count - 1];
                listLog.BeginUpdate();
                listLog.Items.Clear();
                listLog.Items.AddRange(items.Select(i => (object)(i.Time.ToString("HH:mm:ss.fff") + "  " + i.Type + "  " + i.Message)).ToArray());
                listLog.TopIndex = Math.Max(0, listLog.Items.Count - 1);
                listLog.EndUpdate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timerGUI.Dispose();
            base.Dispose(disposing);
        }
    }
}
