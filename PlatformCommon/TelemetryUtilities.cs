using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PlatformCommon
{
    /// <summary>
    /// Unit conversions and angle arithmetic for the game modules.
    /// </summary>
    public static class TelemetryUtilities
    {
        public const double Gravity = 9.80665;

        public static double MS2ToGee(double ms2) { return ms2 / Gravity; }
        public static double KMHToMS2(double kmh) { return kmh / 3.6; }
        public static double DegToRad(double deg) { return deg * Math.PI / 180.0; }
        public static double RadToDeg(double rad) { return rad * 180.0 / Math.PI; }
        public static double Lerp(double a, double b, double t) { return a + (b - a) * t; }

        /// <summary>The angle wrapped into (-π, π].</summary>
        public static double WrapRadian(double a)
        {
            a = Math.IEEERemainder(a, 2 * Math.PI);
            return a <= -Math.PI ? a + 2 * Math.PI : a;
        }

        /// <summary>
        /// The change from a to b (b - a) the short way round, in (-π, π]: SubractRadian(previous,
        /// current) / dt is a rate that does not jump where the angle wraps.
        /// </summary>
        public static double SubractRadian(double a, double b) { return WrapRadian(b - a); }

        /// <summary>a - b the short way round, in (-180, 180].</summary>
        public static double SubtractDegree(double a, double b) { return RadToDeg(WrapRadian(DegToRad(a - b))); }

        public static double AddRadian(double a, double b) { return WrapRadian(a + b); }

        /// <summary>The opposite direction: a + π, wrapped.</summary>
        public static double InvertRadian(double a) { return WrapRadian(a + Math.PI); }

        /// <summary>
        /// Writes a telemetry recording (.fcr): a first line "SampleRateMs=&lt;rate&gt;", a line with
        /// the TelemetryInfo value names, then one line per sample, comma separated, invariant culture.
        /// </summary>
        public static void WriteTelemetryToFile(string path, List<TelemetryInfo> samples, float sampleRateMs)
        {
            PropertyInfo[] values = TelemetryInfo.Values;
            using (StreamWriter writer = new StreamWriter(path))
            {
                writer.WriteLine("SampleRateMs=" + sampleRateMs.ToString(CultureInfo.InvariantCulture));
                writer.WriteLine(string.Join(",", values.Select(v => v.Name)));
                foreach (TelemetryInfo sample in samples)
                    writer.WriteLine(string.Join(",", values.Select(v => Convert.ToString(v.GetValue(sample), CultureInfo.InvariantCulture))));
            }
        }

        /// <summary>
        /// Reads a recording WriteTelemetryToFile wrote; the columns are matched by name.
        /// </summary>
        public static List<TelemetryInfo> ReadTelemetryFromFile(string path, string key, out float sampleRateMs)
        {
            List<TelemetryInfo> samples = new List<TelemetryInfo>();
            using (StreamReader reader = new StreamReader(path))
            {
                string line = reader.ReadLine();
                if (line == null || !line.StartsWith("SampleRateMs="))
                    throw new InvalidDataException("Not a telemetry recording: " + path);
                sampleRateMs = float.Parse(line.Substring("SampleRateMs=".Length), CultureInfo.InvariantCulture);
                PropertyInfo[] columns = reader.ReadLine().Split(',').Select(name => TelemetryInfo.Values.FirstOrDefault(v => v.Name == name)).ToArray();
                while ((line = reader.ReadLine()) != null)
                {
                    string[] fields = line.Split(',');
                    TelemetryInfo sample = new TelemetryInfo(key);
                    for (int i = 0; i < columns.Length && i < fields.Length; i++)
                        if (columns[i] != null)
                            columns[i].SetValue(sample, Convert.ChangeType(fields[i], columns[i].PropertyType, CultureInfo.InvariantCulture));
                    samples.Add(sample);
                }
            }
            return samples;
        }
    }
}
