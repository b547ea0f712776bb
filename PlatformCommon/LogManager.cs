/*
 * Keeps the last MaxItems log lines in a locked list, dropping the oldest first; Add also echoes
 * each line to the console and raises LogAdded after the lock is released, and GetLogCSV formats a
 * copy taken through Items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PlatformCommon
{
    /// <summary>
    /// Both casings of a type are one value.
    /// </summary>
    public enum LogType
    {
        INFO,
        Info = INFO,
        COMMENT,
        Init,
        CONTENT,
        COMMAND,
        Debug,
        Notification,
        WARNING,
        Warning = WARNING,
        ERROR,
        Error = ERROR
    }

    public class LogItem
    {
        public DateTime Time;
        public LogType Type;
        public string Message;
    }

    public delegate void LogEventHandler(LogItem item);

    /// <summary>
    /// The platform's status log: keeps the last MaxItems lines, echoes each to the console and
    /// gives them as CSV for the saved logs.
    /// </summary>
    public class LogManager
    {
        readonly List<LogItem> items = new List<LogItem>();
        public int MaxItems = 10000;
        public event LogEventHandler LogAdded;

        public List<LogItem> Items
        {
            // Returns a copy, so a caller can enumerate it while other threads keep adding.
            get { lock (items) return items.ToList(); }
        }

        public void Add(string message, LogType type = LogType.INFO, bool notify = true)
        {
            var item = new LogItem { Time = DateTime.Now, Type = type, Message = message };
            lock (items)
            {
                items.Add(item);
                // One item is removed per Add, so with MaxItems 10000 the 10001st Add drops the
                // oldest.
                if (items.Count > MaxItems)
                    items.RemoveAt(0);
            }
            Console.WriteLine("{0:HH:mm:ss.fff} {1}: {2}", item.Time, type, message);
            LogAdded?.Invoke(item);
        }

        public string GetLogCSV()
        {
            var csv = new StringBuilder("Time,Type,Message\r\n");
            foreach (LogItem item in Items)
                csv.AppendFormat("{0:yyyy-MM-dd HH:mm:ss.fff},{1},\"{2}\"\r\n", item.Time, item.Type, (item.Message ?? "").Replace("\"", "\"\""));
            return csv.ToString();
        }
    }
}
