/*
 * Keeps the timing items in the order they were added. Get returns the first item with the given
 * name, or null, so a later item with a duplicate name cannot be found by name.
 */
using System.Collections.Generic;
using System.Linq;

namespace PlatformCommon
{
    public class PerformanceManager
    {
        public List<PerformanceItem> Items { get; } = new List<PerformanceItem>();

        public void AddItem(PerformanceItem item)
        {
            Items.Add(item);
        }

        public PerformanceItem Get(string name)
        {
            return Items.FirstOrDefault(i => i.Name == name);
        }
    }
}
