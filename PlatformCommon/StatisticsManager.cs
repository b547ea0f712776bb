using System.Collections.Generic;
using System.Linq;

namespace PlatformCommon
{
    public class StatisticsManager
    {
        public List<StatisticItem> Items { get; } = new List<StatisticItem>();

        public void Add(StatisticItem item)
        {
            Items.Add(item);
        }

        public StatisticItem Get(string key)
        {
            return Items.FirstOrDefault(i => i.Key == key);
        }
    }
}
