/*
 * Each call of timerGUI_Tick reads the platform's "Performance" and "Log" objects and mirrors them
 * into two lists. Performance rows are keyed by item name and updated in place. The log list is
 * rebuilt whole, and only when its newest entry differs by reference from the one shown last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PlatformCommon.Interface;

namespace PlatformCommon.Pages
{
    /// <summary>
    /// The timing of the platform's poll tasks (its PerformanceManager items) and its log. K01 and
    /// TurnBox name this page pageDebug.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class pageDebugCommon : UserControl
    {
        IPlatform _platform;
        /// <summary>
        /// The newest log entry at the last rebuild, compared by reference so an unchanged log is
        /// not redrawn.
        /// </summary>
        LogItem lastShown;

        public pageDebugCommon(IPlatform platform)
        {
            _platform = platform;
            InitializeComponent();
            // Runs one refresh straight away so the lists are filled before any timer tick; it
            // must follow InitializeComponent, which creates the lists.
            timerGUI_Tick(null, null);

            Utilities.FixChildControls(this);
        }

        private void timerGUI_Tick(object sender, EventArgs e)
        {
            PerformanceManager performance = (PerformanceManager)_platform.GetObject("Performance");
            LogManager log = (LogManager)_platform.GetObject("Log");

            if (performance != null)
            {
                listPerformance.BeginUpdate();
                foreach (PerformanceItem item in performance.Items)
                {
                    // The indexer returns null when no row has that key, so a name seen for the
                    // first time adds a row keyed and labelled by it. Items with the same name
                    // share one row.
                    ListViewItem row = listPerformance.Items[item.Name] ?? listPerformance.Items.Add(item.Name, item.Name, 0);
                    // Pads a new row to four columns so that sub-items 1 to 3 exist before they
                    // are written.
                    while (row.SubItems.Count < 4)
                        row.SubItems.Add("");
                    row.SubItems[1].Text = item.Last.ToString("0.000");
                    row.SubItems[2].Text = item.Average.ToString("0.000");
                    row.SubItems[3].Text = item.Max.ToString("0.000");
                }
                listPerformance.EndUpdate();
            }

            List<LogItem> items = log.Items;
            if (items.Count > 0 && items[items.Count - 1] != lastShown)
            {
                lastShown = items[items.Count - 1];
                listLog.BeginUpdate();
                listLog.Items.Clear();
                listLog.Items.AddRange(items.Select(i => (object)(i.Time.ToString("HH:mm:ss.fff") + "  " + i.Type + "  " + i.Message)).ToArray());
                // Scrolls to the newest line after the rebuild.
                listLog.TopIndex = Math.Max(0, listLog.Items.Count - 1);
                listLog.EndUpdate();
            }
        }
    }
}
