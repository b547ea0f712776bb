using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PlatformCommon
{
    /// <summary>
    /// Times a section of the poll loop over the last Samples runs: Poll(action) times the action,
    /// Poll() times the span between two calls.
    /// </summary>
    public class PerformanceItem
    {
        readonly Queue<double> samples = new Queue<double>();
        readonly Stopwatch watch = new Stopwatch();

        public string Name { get; }
        public int Samples { get; }
        public double Last { get; private set; }
        public double Max { get; private set; }

        public PerformanceItem(string name, int samples)
        {
            Name = name;
            Samples = Math.Max(1, samples);
        }

        /// <summary>The mean of the kept samples, in ms.</summary>
        public double Average
        {
            get { lock (samples) return samples.Count == 0 ? 0 : samples.Average(); }
        }

        void AddSample(double ms)
        {
            Last = ms;
            Max = Math.Max(Max, ms);
            lock (samples)
            {
                samples.Enqueue(ms);
                while (samples.Count > Samples)
                    samples.Dequeue();
            }
        }

        public void Poll()
        {
            if (watch.IsRunning)
                AddSample(watch.Elapsed.TotalMilliseconds);
            watch.Restart();
        }

        public void Poll(Action action)
        {
            var timer = Stopwatch.StartNew();
            action();
            AddSample(timer.Elapsed.TotalMilliseconds);
        }
    }
}
