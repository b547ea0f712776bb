using System;
using System.Diagnostics;

namespace PlatformCommon
{
    /// <summary>
    /// Duration items time the spans between Start and Stop; Sum items add each update; Max items
    /// keep the highest update. Session values restart with Restart; totals persist (PersistentId
    /// is the drive EEPROM slot, -1 for none).
    /// </summary>
    public enum StatisticType
    {
        Duration,
        Sum,
        Max
    }

    public class StatisticItem
    {
        readonly Stopwatch watch = new Stopwatch();
        TimeSpan timeBefore;

        public string Key { get; }
        public string Name { get; }
        public StatisticType Type { get; }
        public string Format { get; }
        public int PersistentId { get; }
        public DateTime StartTime { get; private set; } = DateTime.Now;
        public double ValueSession { get; private set; }
        public double ValueTotal { get; set; }
        public TimeSpan TimeTotal { get; set; }

        public StatisticItem(string key, string name, StatisticType type, string format = "{0:0.##}", int persistentId = -1)
        {
            Key = key;
            Name = name;
            Type = type;
            Format = format;
            PersistentId = persistentId;
        }

        public TimeSpan TimeSession
        {
            get { return watch.Elapsed; }
        }

        public bool IsRunning()
        {
            return watch.IsRunning;
        }

        public void Start()
        {
            if (watch.IsRunning)
                return;
            timeBefore = watch.Elapsed;
            watch.Start();
        }

        /// <summary>
        /// Stops the timer, adds the span to TimeTotal and returns the session time.
        /// </summary>
        public TimeSpan Stop()
        {
            if (watch.IsRunning)
            {
                watch.Stop();
                TimeTotal += watch.Elapsed - timeBefore;
            }
            return watch.Elapsed;
        }

        /// <summary>
        /// Starts a new session (a Duration item starts timing).
        /// </summary>
        public void Restart()
        {
            Stop();
            watch.Reset();
            ValueSession = 0;
            StartTime = DateTime.Now;
            if (Type == StatisticType.Duration)
                Start();
        }

        public void Update(double value)
        {
            if (Type == StatisticType.Max)
            {
                ValueSession = Math.Max(ValueSession, value);
                ValueTotal = Math.Max(ValueTotal, value);
            }
            else
            {
                ValueSession += value;
                ValueTotal += value;
            }
        }
    }
}
