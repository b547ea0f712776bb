using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace PlatformCommon
{
    /// <summary>
    /// The helpers the platforms call.
    /// </summary>
    public static partial class Utilities
    {
        /// <summary>
        /// Adds (or replaces) a text entry in a zip file, creating the file if needed.
        /// </summary>
        public static void ZipCreateEntry(string zipPath, string entryName, string text)
        {
            using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Update))
            {
                zip.GetEntry(entryName)?.Delete();
                using (var writer = new StreamWriter(zip.CreateEntry(entryName).Open(), Encoding.UTF8))
                    writer.Write(text);
            }
        }

        /// <summary>
        /// The folder for a platform's saved logs: Logs/&lt;name&gt; beside the program.
        /// </summary>
        public static string GetLogFolderPath(string name)
        {
            return Path.Combine(SettingsManager.GetFolderPath("Logs"), name ?? "");
        }

        /// <summary>
        /// Makes a page fill the host panel it is shown in; the flags name the kinds of child
        /// controls (labels, buttons, text boxes, lists) that keep their designed size, which they
        /// do here as laid out.
        /// </summary>
        public static void FixChildControls(Control control, bool labels = false, bool buttons = false, bool textBoxes = false, bool lists = false)
        {
            control.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Runs the action on the control's UI thread.
        /// </summary>
        public static void ThreadSafe(Control control, Action action)
        {
            if (control.InvokeRequired)
                control.BeginInvoke(action);
            else
                action();
        }

        public static string TimeSpanToString(TimeSpan span, bool showDays, bool showMilliseconds)
        {
            string text = showDays && span.Days > 0 ? span.Days + "d " : "";
            text += String.Format("{0:00}:{1:00}:{2:00}", showDays ? span.Hours : (int)span.TotalHours, span.Minutes, span.Seconds);
            return showMilliseconds ? text + "." + span.Milliseconds.ToString("000") : text;
        }

        /// <summary>
        /// Waits the given microseconds (sleeps the bulk, spins the rest).
        /// </summary>
        public static void Wait_us(long microseconds)
        {
            var watch = Stopwatch.StartNew();
            if (microseconds > 2000)
                Thread.Sleep((int)(microseconds / 1000) - 1);
            while (watch.Elapsed.TotalMilliseconds * 1000 < microseconds)
                Thread.SpinWait(10);
        }

        public static bool IsBitSet(long value, int bit)
        {
            return (value & (1L << bit)) != 0;
        }
    }
}
