using System;
using System.Collections.Generic;

namespace PlatformCommon.Filter
{
    /// <summary>
    /// Weighted moving average over the last size inputs: the newest has weight 1, each older one
    /// weight times the one after it. SetInitial starts it over.
    /// </summary>
    public class WeightedAverage
    {
        readonly LinkedList<double> window = new LinkedList<double>();
        readonly int size;
        readonly double weight;

        public WeightedAverage(int size, double weight)
        {
            this.size = size;
            this.weight = weight;
        }

        public double Add(double value)
        {
            window.AddFirst(value);
            if (window.Count > size)
                window.RemoveLast();
            double sum = 0, weights = 0, w = 1;
            foreach (double v in window)
            {
                sum += v * w;
                weights += w;
                w *= weight;
            }
            return sum / weights;
        }

        public void SetInitial()
        {
            window.Clear();
        }
    }
}
