namespace PlatformCommon.Filter
{
    /// <summary>
    /// One-dimensional Kalman filter: state transition a, measurement h, process noise q,
    /// measurement noise r, initial error covariance p and initial state x.
    /// </summary>
    public class KalmanFilter
    {
        readonly double a, h, q, r;
        double p, x;

        public KalmanFilter(double a, double h, double q, double r, double p, double x)
        {
            this.a = a;
            this.h = h;
            this.q = q;
            this.r = r;
            this.p = p;
            this.x = x;
        }

        /// <summary>Takes the measurement z and returns the filtered state.</summary>
        public double Output(double z)
        {
            x = a * x;
            p = a * p * a + q;
            double k = p * h / (h * p * h + r);
            x += k * (z - h * x);
            p = (1 - k * h) * p;
            return x;
        }
    }
}
