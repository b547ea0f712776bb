using System.Linq;
using System.Reflection;

namespace PlatformCommon
{
    /// <summary>
    /// One telemetry sample as a module publishes it. Angles and spins in rad and rad/s, the
    /// accelerations in g, speeds in m/s, PacketTime in ms, the pedals 0..1, Gear shifted by one
    /// (0 reverse, 1 neutral, 2 first).
    /// </summary>
    public class TelemetryInfo
    {
        static readonly PropertyInfo[] properties = typeof(TelemetryInfo).GetProperties()
            .Where(p => p.CanWrite && p.Name != nameof(Key)).ToArray();

        public string Key { get; private set; }
        public string Variant { get; set; }
        public bool IsOnTrack { get; set; }
        public long PacketTime { get; set; }

        public double Pitch { get; set; }
        public double Roll { get; set; }
        public double Yaw { get; set; }
        public double Lateral { get; set; }
        public double Longitudinal { get; set; }
        public double Vertical { get; set; }
        public double VelocityX { get; set; }
        public double VelocityY { get; set; }
        public double VelocityZ { get; set; }
        public double PositionX { get; set; }
        public double PositionY { get; set; }
        public double PositionZ { get; set; }
        public double SpinX { get; set; }
        public double SpinY { get; set; }
        public double SpinZ { get; set; }
        public double Speed { get; set; }
        public double RPM { get; set; }
        public double Gear { get; set; }
        public double Throttle { get; set; }
        public double Brake { get; set; }
        public double Clutch { get; set; }
        public double Steering { get; set; }
        public double SuspensionFL { get; set; }
        public double SuspensionFR { get; set; }
        public double SuspensionRL { get; set; }
        public double SuspensionRR { get; set; }
        public double WheelSpeedFL { get; set; }
        public double WheelSpeedFR { get; set; }
        public double WheelSpeedRL { get; set; }
        public double WheelSpeedRR { get; set; }
        public double SlipAngle { get; set; }
        public double ABS { get; set; }

        public TelemetryInfo() { }

        public TelemetryInfo(string key)
        {
            Key = key;
        }

        /// <summary>
        /// A snapshot: a copy of every value of the source.
        /// </summary>
        public TelemetryInfo(TelemetryInfo source)
        {
            Key = source.Key;
            foreach (PropertyInfo property in properties)
                property.SetValue(this, property.GetValue(source));
        }

        /// <summary>
        /// Clears every value; the key and the variant stay.
        /// </summary>
        public void Reset()
        {
            foreach (PropertyInfo property in properties)
                if (property.PropertyType != typeof(string))
                    property.SetValue(this, System.Activator.CreateInstance(property.PropertyType));
        }

        /// <summary>
        /// The values by name, for the Telemetry window and recordings.
        /// </summary>
        public static PropertyInfo[] Values { get { return properties; } }
    }
}
