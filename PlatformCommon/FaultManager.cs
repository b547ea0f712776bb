/*
 * Builds one FaultItem per public static field of an enum type. Faults are then matched by their
 * ToString name, so the methods accept an enum value or a key string alike. SetFault logs every
 * change of state but raises FaultEvent only when a fault turns on. The event fires after the lock
 * is released, so handlers can call back into the manager. Critical means the fault's attributes
 * have Safety set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace PlatformCommon
{
    /// <summary>
    /// One fault of the platform's fault enum and whether it is set.
    /// </summary>
    public class FaultItem
    {
        public string Key;
        public FaultAttributes Attributes;
        public bool Active;
        public string[] ExtraData;
    }

    /// <summary>
    /// Keeps the platform's faults (from a fault enum with FaultAttributes), raises FaultEvent when
    /// one becomes set and keeps a log of the changes.
    /// </summary>
    public class FaultManager
    {
        readonly object sync = new object();
        readonly List<FaultEventItem> log = new List<FaultEventItem>();

        public List<FaultItem> Items { get; } = new List<FaultItem>();
        public event Action<FaultEventItem> FaultEvent;

        public void GenerateFaults(Type faultEnum)
        {
            foreach (FieldInfo field in faultEnum.GetFields(BindingFlags.Public | BindingFlags.Static))
                Items.Add(new FaultItem { Key = field.Name, Attributes = field.GetCustomAttribute<FaultAttributes>() ?? new FaultAttributes { DisplayName = field.Name } });
        }

        FaultItem Get(object fault)
        {
            string key = fault.ToString();
            return Items.FirstOrDefault(i => i.Key == key);
        }

        public void SetFault(object fault, bool active, Func<string[]> extraData = null)
        {
            FaultItem item = Get(fault);
            FaultEventItem raised = null;
            lock (sync)
            {
                // An unknown fault, or one already in the asked state, is not logged and raises no
                // event. So repeated SetFault(x, true) logs only once.
                if (item == null || item.Active == active)
                    return;
                item.Active = active;
                // The extra-data callback runs only when a fault turns on, once per change.
                // Clearing a fault discards its data.
                item.ExtraData = active ? extraData?.Invoke() : null;
                var entry = new FaultEventItem { Time = DateTime.Now, Key = item.Key, Active = active, ExtraData = item.ExtraData };
                log.Add(entry);
                if (active)
                    raised = entry;
            }
            if (raised != null)
                FaultEvent?.Invoke(raised);
        }

        public bool IsFault(object fault)
        {
            FaultItem item = Get(fault);
            return item != null && item.Active;
        }

        public void ClearAllFault()
        {
            foreach (FaultItem item in Items)
                SetFault(item.Key, false);
        }

        public bool IsAnyCriticalFault
        {
            get { return Items.Any(i => i.Active && i.Attributes.Safety); }
        }

        public string GetCriticalFaultString()
        {
            return String.Join(", ", Items.Where(i => i.Active && i.Attributes.Safety).Select(i => i.Attributes.DisplayName ?? i.Key));
        }

        public string GetLogCSV()
        {
            var csv = new StringBuilder("Time,Fault,State,ExtraData\r\n");
            lock (sync)
                foreach (FaultEventItem entry in log)
                    csv.AppendFormat("{0:yyyy-MM-dd HH:mm:ss.fff},{1},{2},\"{3}\"\r\n", entry.Time, entry.Key, entry.Active ? "Set" : "Cleared",
                        entry.ExtraData == null ? "" : String.Join(";", entry.ExtraData));
            return csv.ToString();
        }
    }
}
