using System.Collections.Generic;
using System.Linq;

namespace PlatformCommon.Filter
{
    /// <summary>
    /// Low-pass filter: the mean of the last size inputs, followed by exponential smoothing with
    /// factor (0..1, 1 = no smoothing). After SetInitial the next input seeds it.
    /// </summary>
    public class LowPass
    {
        readonly Queue<double> window = new Queue<double>();
        readonly int size;
        readonly double factor;
        double output;

        public LowPass(int size, double factor)
        {
            this.size = size;
            this.factor = factor;
        }

        public double Add(double value)
        {
            bool seed = window.Count == 0;
            window.Enqueue(value);
            if (window.Count > size)
                window.Dequeue();
            output = seed ? value : output + factor * (window.Average() - output);
            return output;
        }

        public void SetInitial()
        {
            window.Clear();
        }
    }
}
