/*
 * Imports motion telemetry from one of three sources, converts it to a list of TelemetryInfo
 * samples and writes that list to an FCR file through TelemetryUtilities. Each import button
 * starts its loader on a worker task. The loader reports progress to the progress bar and label
 * through Invoke, and ShowIfFailed puts any exception it throws into the info label. All loaders
 * replace the shared telemetrySamples list, and the CSV and Motion loaders also set
 * telemetrySampleRate. Export writes whatever those two fields hold, so the last load to finish is
 * the one exported. The option controls write fields that the loaders read for each sample, so
 * options should be set before importing.
 */
using PlatformCommon;
using PlatformCommon.Filter;
using static PlatformCommon.ProcessMemory.ProcessMath;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Quaternion = System.Numerics.Quaternion;
using Vector3 = System.Numerics.Vector3;

namespace JalteTor
{
    /// <summary>
    /// A fixed-size form that holds the loaded data, the conversion options and the UI. The nested
    /// sample classes below are plain field holders filled by the parsers.
    /// </summary>
    public class Converter : Form
    {
        /// <summary>
        /// Used only to build the default export file name; the shown code never assigns it, so it
        /// keeps its initial value unless other code sets it.
        /// </summary>
        string name = "";

        // CSV
        double sampleRate = 0;
        /// <summary>
        /// Filled by LoadPTBCSV together with sampleRate; nothing else in the shown code reads it.
        /// </summary>
        List<PhysicsToolBox> ptbSamples = null;

        //TXT
        List<SynthEyes> synthSamples = null;
        /// <summary>
        /// Rows parsed by LoadMotion, index-aligned with the TelemetryInfo samples built from them.
        /// </summary>
        List<MotionFlow> motionSamples = null;
        /// <summary>
        /// Frame rate used to space SynthEyes samples: 1000 / 23.98 gives about 41.70 ms per frame.
        /// </summary>
        double synthFPS = 23.98;
        /// <summary>
        /// Default only; LoadMotion overwrites it with the value from the file's FRAMERATE line
        /// before using it.
        /// </summary>
        double motionFPS = 71.940;

        /// <summary>
        /// Output of whichever loader ran last. Each loader assigns a new list before filling it,
        /// and ExportFCR writes it as is.
        /// </summary>
        List<TelemetryInfo> telemetrySamples = null;
        /// <summary>
        /// Milliseconds between output samples, passed to the FCR writer as a float. LoadJalteTor
        /// sets it to the average accelerometer spacing, LoadSynthEyes and LoadMotion to 1000 /
        /// fps.
        /// </summary>
        double telemetrySampleRate = 0;


        //Converter Options
        bool invYaw = false, invPitch = false, invRoll = false, invLat = false, invLong = false, invVert = false;
        /// <summary>
        /// Both start true to match the two checkboxes, whose Checked state is set in
        /// InitializeComponent before their handlers are attached, so no CheckedChanged event fires
        /// to sync them at startup.
        /// </summary>
        bool filterAccels = true, useGravityVector = true;
        /// <summary>
        /// Degrees; converted with DegToRad and added to pitch for each CSV sample.
        /// </summary>
        double pitchOffset = 0;
        /// <summary>
        /// Degrees; converted with DegToRad and added to roll for each CSV sample.
        /// </summary>
        double rollOffset = 0;
        /// <summary>
        /// Mounting rotation in degrees about Z, turned into a quaternion for each accelerometer
        /// sample and applied to accel, spin, gravity and orientation. It also chooses the yaw
        /// branch.
        /// </summary>
        double orientation = 0;




        /// <summary>
        /// The numeric controls start at 0 and the checkboxes match the field defaults, so the
        /// fields and the UI agree without any handler having run.
        /// </summary>
        public Converter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The user picks only the orientation CSV; the other four stream files are expected beside
        /// it with the same name but a different stream token.
        /// </summary>
        private void buttonOpen_Click(object sender, EventArgs e)
        {
            OpenFileDialog f = new OpenFileDialog
            {
                Title = "Select CORI file...",
                Filter = "*.csv (*.csv)|*.csv",
                FilterIndex = 1,
                RestoreDirectory = true,
            };

            if (f.ShowDialog() == DialogResult.OK)
            {
                //Build those paths based on the CORI input.
                string oriPath = f.FileName;
                // String.Replace changes every occurrence, so a folder name that contains CORI is
                // rewritten too. For example, run_CORI.csv becomes run_GPS5.csv.
                string gpsPath = oriPath.Replace("CORI", "GPS5");
                string acclPath = oriPath.Replace("CORI", "ACCL");
                string gravPath = oriPath.Replace("CORI", "GRAV");
                string gyroPath = oriPath.Replace("CORI", "GYRO");
                // Loading runs off the UI thread. An exception thrown by the loader is shown in the
                // CSV Info box.
                ShowIfFailed(Task.Factory.StartNew(() =>
                {
                    // Runs on a thread-pool thread, so LoadJalteTor must marshal every UI update
                    // through Invoke.
                    LoadJalteTor(gpsPath, oriPath, acclPath, gyroPath, gravPath);
                }));
            }
        }

        /// <summary>
        /// Returns x with the sign of y by working on the IEEE 754 bit patterns, so it also honours
        /// the sign bit of -0.0 and NaN. For example, CopySign(π/2, -1.2) gives -π/2.
        /// </summary>
        public double CopySign(double x, double y)
        {
            // The sign bit is the top bit of the 64-bit pattern, so a double is negative exactly
            // when its long bits are below zero.
            long xbits = BitConverter.DoubleToInt64Bits(x);
            long ybits = BitConverter.DoubleToInt64Bits(y);
            // if signs differ, negate the bit pattern
            if ((xbits ^ ybits) < 0)
            {
                // XOR with long.MinValue flips only the sign bit and keeps the magnitude
                // unchanged.
                return BitConverter.Int64BitsToDouble(xbits ^ long.MinValue);
            }
            return x;
        }

        /// <summary>
        /// Standard quaternion-to-Euler formulas, but the results land in unusual slots: the first
        /// atan2 angle goes to Y, the asin angle to X and the last atan2 angle to Z. Callers read
        /// the fields by these slots. For example, the identity quaternion (W=1) gives all zeros,
        /// and W=X≈0.7071 gives Y=π/2.
        /// </summary>
        private Vector3f ToEulerAngles(Quaternionf q)
        {
            // Vector3f is a struct, so it is usable once all three fields are assigned, which
            // every path below does.
            Vector3f angles;

            // roll (x-axis rotation)
            double sinr_cosp = 2 * (q.W * q.X + q.Y * q.Z);
            double cosr_cosp = 1 - 2 * (q.X * q.X + q.Y * q.Y);
            angles.Y = (float)Math.Atan2(sinr_cosp, cosr_cosp);

            // Rounding can push sinp slightly past ±1, where Asin would return NaN. The clamp
            // below pins the angle to ±π/2 with the sign of sinp.
            double sinp = 2 * (q.W * q.Y - q.Z * q.X);
            if (Math.Abs(sinp) >= 1) angles.X = (float)CopySign(Math.PI / 2, sinp); // use 90 degrees if out of range
            else angles.X = (float)Math.Asin(sinp);

            // yaw (z-axis rotation)
            double siny_cosp = 2 * (q.W * q.Z + q.X * q.Y);
            // For a 90° turn about Z (W=Z≈0.7071), siny_cosp=1 and cosy_cosp=0, so the Atan2 below
            // gives π/2.
            double cosy_cosp = 1 - 2 * (q.Y * q.Y + q.Z * q.Z);
            angles.Z = (float)Math.Atan2(siny_cosp, cosy_cosp);

            return angles;
        }

        /// <summary>
        /// Derives two tilt angles from a single accelerometer reading, assuming 9.81 as the
        /// magnitude of gravity. A level reading (0, 0, 9.81) gives (0, 0, 0). An |X| above 9.81
        /// makes Asin return NaN.
        /// </summary>
        private Vector3f ToEulerAngles(Vector3f accel)  //Convert Accelerometer Reading into Euler Angles
        {
            float gravity = 9.81f;
            float angles_yaw = (float)Math.Atan2(accel.Y, accel.Z);
            float angles_roll = (float)Math.Asin(accel.X / gravity);
            return new Vector3f(0f, angles_roll, angles_yaw); //No pitch calculation, strictly roll and yaw
        }


        /// <summary>
        /// Loads five CSV streams (GPS, orientation quaternions, accelerometer, gravity and gyro),
        /// rebases each stream's CTS to start at zero, and then builds one TelemetryInfo per
        /// accelerometer row. GPS, orientation and gravity are interpolated to each accelerometer
        /// time. Gyro rows are matched by index, not by time. Each stream has its own try block and
        /// a failed stream leaves its list partly filled or empty. The exceptions are gravity,
        /// which is read inside the accelerometer block, and the accelerometer stream itself,
        /// without which the later Average and indexing throw and the task faults.
        /// </summary>
        private void LoadJalteTor(string gpsPath, string oriPath, string acclPath, string gyroPath, string gravPath)
        {


            List<JalteTorGPS> gpsSamples = new List<JalteTorGPS>();        // JalteTor GPS samples
            List<JalteTorOri> oriSamples = new List<JalteTorOri>();        // JalteTor Ori samples, Quaternions
            List<JalteTorOriEuler> oriSamplesEuler = new List<JalteTorOriEuler>();        // JalteTor Ori samples, Converted into Euler
            List<JalteTorOriEuler> spinSamplesEuler = new List<JalteTorOriEuler>();        // JalteTor Spin samples, Converted into Euler
            List<JalteTorAccel> acclSamples = new List<JalteTorAccel>();      // JalteTor Accel samples, Locked Axis
            List<JalteTorAccel> acclFilteredSamples = new List<JalteTorAccel>();      // JalteTor Accel samples, Filtered
            List<JalteTorGravity> gravSamples = new List<JalteTorGravity>();    // JalteTor Gravity Vector samples, Orientation Independent
            List<JalteTorGyro> gyroSamples = new List<JalteTorGyro>();  // JalteTor Spin/Gyro samples, Locked Axis


            // A single instance is used for every sample, turning each gravity vector into a
            // quaternion for the Roll and Pitch path.
            GravityFilter GravFilter = new GravityFilter();

            //Load the GPS Data

            try
            {
                using StreamReader sr = new StreamReader(gpsPath);

                string line;
                // The header row is read only to skip it. Columns are taken by fixed position, and
                // quotes are stripped from every line before splitting on commas.
                string[] header = sr.ReadLine().Replace("\"", "").Split(',');

                JalteTorGPS prevGPS_Sample = null;

                while ((line = sr.ReadLine()) != null)
                {
                    //Parse CTS - tTme Stamp
                    string[] values = line.Replace("\"", "").Split(',');
                    var sample = new JalteTorGPS();
                    // Column 0 is the timestamp and column 1 is skipped; columns 2 to 6 hold
                    // latitude, longitude, altitude and the two speeds.
                    sample.CTS = Double.Parse(values[0], CultureInfo.InvariantCulture);
                    sample.Lat = Double.Parse(values[2], CultureInfo.InvariantCulture);
                    sample.Long = Double.Parse(values[3], CultureInfo.InvariantCulture);
                    sample.Alt = Double.Parse(values[4], CultureInfo.InvariantCulture);
                    sample.Speed2D = Double.Parse(values[5], CultureInfo.InvariantCulture);
                    sample.Speed3D = Double.Parse(values[6], CultureInfo.InvariantCulture);
                    // The first GPS row has no predecessor, so its velocities stay at the default
                    // 0.
                    if(prevGPS_Sample != null)
                    {
                        // Turns a per-row difference into a per-1000-CTS-units rate. Rows 100
                        // units apart give a scalar of 10. Two rows with the same CTS divide by
                        // zero and give infinite or NaN velocities.
                        double scalar = (1000 / (sample.CTS - prevGPS_Sample.CTS));
                        // The code treats one degree of latitude or longitude as 111000 units, so
                        // a change of 0.00001° over 100 units gives 1.11 × 10 = 11.1.
                        sample.VX = (sample.Lat * 111000 - prevGPS_Sample.Lat * 111000) * scalar;
                        sample.VY = (sample.Long * 111000 - prevGPS_Sample.Long * 111000) * scalar;
                        sample.VZ = (sample.Alt - prevGPS_Sample.Alt) * scalar;
                    }
                    prevGPS_Sample = sample;
                    gpsSamples.Add(sample);
                }

                //Reset to a zero basis, different sample rates prevent perfect sync between JalteTor Telemetry Streams
                double gpsStart = gpsSamples[0].CTS;
                for (int i=0; i < gpsSamples.Count; i++)
                {
                    gpsSamples[i].CTS -= gpsStart;
                }
            } catch (Exception e)
            {
            }

            //Load Orientation Data

            try
            {
                using StreamReader sr = new StreamReader(oriPath);

                string line;
                string[] header = sr.ReadLine().Replace("\"", "").Split(',');

                while ((line = sr.ReadLine()) != null)
                {
                    //Parse CTS - tTme Stamp
                    string[] values = line.Replace("\"", "").Split(',');

                    //Add Quaternion Samples
                    var sample = new JalteTorOri();
                    var sampleEuler = new JalteTorOriEuler();
                    // Column 2 is read as W, 3 as X, 4 as Z and 5 as Y, so the file's last two
                    // vector components are swapped before any conversion.
                    sample.CTS = Double.Parse(values[0], CultureInfo.InvariantCulture);
                    sample.W = Double.Parse(values[2], CultureInfo.InvariantCulture);
                    sample.X = Double.Parse(values[3], CultureInfo.InvariantCulture);
                    sample.Z = Double.Parse(values[4], CultureInfo.InvariantCulture);
                    sample.Y = Double.Parse(values[5], CultureInfo.InvariantCulture);

                    Quaternionf q = new Quaternionf();
                    q.W = (float)sample.W;
                    q.X = (float)sample.X;
                    q.Y = (float)sample.Y;
                    q.Z = (float)sample.Z;
                    // The Euler copy is kept index-aligned with oriSamples and shares the same
                    // CTS.
                    Vector3f xyz = ToEulerAngles(q);
                    sampleEuler.CTS = sample.CTS;
                    sampleEuler.X = xyz.X;
                    sampleEuler.Y = xyz.Y;
                    sampleEuler.Z = xyz.Z;

                    oriSamples.Add(sample);
                    oriSamplesEuler.Add(sampleEuler);
                }

                //Reset to a zero basis, different sample rates prevent perfect sync between JalteTor Telemetry Streams
                double oriStart = oriSamples[0].CTS;
                for (int i=0; i < oriSamples.Count; i++)
                {
                    oriSamples[i].CTS -= oriStart;
                    oriSamplesEuler[i].CTS -= oriStart;
                }
            }
            catch (Exception e)
            {
            }


            try
            {
                using StreamReader sr = new StreamReader(acclPath);

                string line;
                string[] header = sr.ReadLine().Replace("\"", "").Split(',');

                while ((line = sr.ReadLine()) != null)
                {
                    //Parse CTS - tTme Stamp
                    string[] values = line.Replace("\"", "").Split(',');
                    var sample = new JalteTorAccel();
                    sample.CTS = Double.Parse(values[0], CultureInfo.InvariantCulture);
                    sample.X = Double.Parse(values[2], CultureInfo.InvariantCulture);
                    sample.Y = Double.Parse(values[3], CultureInfo.InvariantCulture);
                    sample.Z = Double.Parse(values[4], CultureInfo.InvariantCulture);
                    // Column 5 is parsed into Temp; the conversion below does not use it.
                    sample.Temp = Double.Parse(values[5], CultureInfo.InvariantCulture);

                    acclSamples.Add(sample);
                }

                //Filter
                double filtHZ = 0.01;
                // One filter per axis, each fed every row in file order, so each output depends on
                // all earlier rows of that axis.
                KalmanFilter kfX = new KalmanFilter(1, 1, filtHZ, 1, 0.1, acclSamples[0].X);
                KalmanFilter kfY = new KalmanFilter(1, 1, filtHZ, 1, 0.1, acclSamples[0].Y);
                KalmanFilter kfZ = new KalmanFilter(1, 1, filtHZ, 1, 0.1, acclSamples[0].Z);

                // acclFilteredSamples is index-aligned with acclSamples, but its entries leave CTS
                // at 0; only the unfiltered list carries times.
                for (int i = 0; i < acclSamples.Count; i++)
                {
                    acclFilteredSamples.Add(new JalteTorAccel()
                    {
                        X =kfX.Output(acclSamples[i].X),
                        Y = kfY.Output(acclSamples[i].Y),
                        Z = kfZ.Output(acclSamples[i].Z),
                    });
                }


                using StreamReader gravReader = new StreamReader(gravPath);

                // Gravity is read inside the accelerometer block, so any accelerometer failure,
                // including an empty file, also leaves gravSamples empty.
                header = gravReader.ReadLine().Replace("\"", "").Split(',');

                while ((line = gravReader.ReadLine()) != null)
                {
                    //Parse CTS - tTme Stamp
                    string[] values = line.Replace("\"", "").Split(',');
                    var sample = new JalteTorGravity();
                    sample.CTS = Double.Parse(values[0], CultureInfo.InvariantCulture);
                    sample.X = Double.Parse(values[2], CultureInfo.InvariantCulture);
                    sample.Y = Double.Parse(values[3], CultureInfo.InvariantCulture);
                    sample.Z = Double.Parse(values[4], CultureInfo.InvariantCulture);

                    gravSamples.Add(sample);
                }

                // Rebased like the other streams so it compares with the rebased accelerometer
                // times.
                double gravStart = gravSamples[0].CTS;
                for (int i = 0; i < gravSamples.Count; i++)
                {
                    gravSamples[i].CTS -= gravStart;
                }
            }
            catch (Exception e)
            {
            }

            try
            {
                using StreamReader sr = new StreamReader(gyroPath);

                string line;
                string[] header = sr.ReadLine().Replace("\"", "").Split(',');

                while ((line = sr.ReadLine()) != null)
                {
                    //Parse CTS - tTme Stamp
                    string[] values = line.Replace("\"", "").Split(',');
                    var sample = new JalteTorGyro();
                    sample.CTS = Double.Parse(values[0], CultureInfo.InvariantCulture);
                    sample.X = Double.Parse(values[2], CultureInfo.InvariantCulture);
                    sample.Y = Double.Parse(values[3], CultureInfo.InvariantCulture);
                    sample.Z = Double.Parse(values[4], CultureInfo.InvariantCulture);

                    gyroSamples.Add(sample);
                }

                double gyroStart = gyroSamples[0].CTS;
                for (int i = 0; i < gyroSamples.Count; i++)
                {
                    gyroSamples[i].CTS -= gyroStart;
                }
            }
            catch (Exception e)
            {
            }


            //We will set our sampleRate

            List<double> timeDeltas = new List<double>();
            // Averages the spacing of raw accelerometer timestamps, for example rows at 1000, 1005
            // and 1010 give 5. The first row only seeds lastCTS; a raw CTS of exactly 0 would also
            // be treated as unset. Fewer than two rows leave timeDeltas empty, and Average then
            // throws, faulting the load.
            double lastCTS = 0;
            foreach (var sample in acclSamples)
            {
                if (lastCTS != 0)
                    timeDeltas.Add(sample.CTS - lastCTS);
                lastCTS = sample.CTS;
            }
            telemetrySampleRate = timeDeltas.Average();

            //Reset to a zero basis as the other streams are, so the times compare with theirs
            double acclStart = acclSamples[0].CTS;
            for (int i = 0; i < acclSamples.Count; i++)
            {
                acclSamples[i].CTS -= acclStart;
            }
            telemetrySamples = new List<TelemetryInfo>();

            //For time comparison
            int GPSCounter = 0;
            JalteTorGPS GPSPre = null;
            JalteTorGPS GPSPost = new JalteTorGPS();

            JalteTorOriEuler OriEulerPre = null;
            JalteTorOriEuler OriEulerPost = new JalteTorOriEuler();

            int OriCounter = 0;
            JalteTorOri OriPre = null;
            JalteTorOri OriPost = new JalteTorOri();

            int GravCounter = 0;
            JalteTorGravity GravPre = null;
            JalteTorGravity GravPost = new JalteTorGravity();

            // Reused for every sample. Each field is overwritten only when a bracketing pair is
            // found for the current time.
            JalteTorOri OriInterp = new JalteTorOri();
            JalteTorGravity GravInterp = new JalteTorGravity();

            JalteTorOriEuler OriInterpEuler = new JalteTorOriEuler();

            // The output always has exactly one TelemetryInfo per accelerometer row, whatever the
            // other streams contained.
            for (int i = 0; i < acclSamples.Count; i++)
            {
                // Invoke blocks until the UI thread runs the lambda, so the captured loop variable
                // i still holds this iteration's value. For example, with 200 rows and i = 50 the
                // bar shows 25.
                this.Invoke(new Action(() =>
                {
                    progressLoad.Value = (int)(((double)100 / acclSamples.Count) * i);
                    labelInfo.Text = "Loading: " + progressLoad.Value.ToString() + "%";
                }));


                TelemetryInfo sample = new TelemetryInfo("JALTETOR");
                sample.IsOnTrack = true;
                // Rebased CTS truncated to a whole number.
                sample.PacketTime = (long)acclSamples[i].CTS;
                // Built from the current orientation field for every row, so a change made during
                // a load takes effect from the next row. For example, 90 gives a quarter turn
                // about Z.
                Quaternion orientationQ = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, (float)TelemetryUtilities.DegToRad(orientation)); // Gravity Z Locked

                // Both branches use the same axis mapping and differ only in whether the
                // Kalman-filtered or the raw values are used.
                if (filterAccels)
                {
                    Vector3 accelData = new Vector3((float)acclFilteredSamples[i].X, (float)acclFilteredSamples[i].Y, (float)acclFilteredSamples[i].Z);
                    accelData = Vector3.Transform(accelData, orientationQ);

                    // Sensor Y becomes Lateral, negated sensor Z becomes Longitudinal, and sensor
                    // X becomes Vertical. Each invert option multiplies by -1.
                    sample.Lateral = TelemetryUtilities.MS2ToGee(accelData.Y) * (invLat ? -1 : 1);
                    sample.Longitudinal = -TelemetryUtilities.MS2ToGee(accelData.Z) * (invLong ? -1 : 1);
                    // Subtracting 1 removes one g, so a sensor at rest reading one g along X gives
                    // Vertical 0.
                    sample.Vertical = (TelemetryUtilities.MS2ToGee(accelData.X) * (invVert ? -1 : 1)) - 1; //Vertical G, TelemetryUtilities accouns for local Gravity
                }
                else
                {
                    Vector3 accelData = new Vector3((float)acclSamples[i].X, (float)acclSamples[i].Y, (float)acclSamples[i].Z);
                    accelData = Vector3.Transform(accelData, orientationQ);

                    sample.Lateral = TelemetryUtilities.MS2ToGee(accelData.Y) * (invLat ? -1 : 1);
                    sample.Longitudinal = -TelemetryUtilities.MS2ToGee(accelData.Z) * (invLong ? -1 : 1);
                    sample.Vertical = (TelemetryUtilities.MS2ToGee(accelData.X) * (invVert ? -1 : 1)) - 1; //Vertical G, TelemetryUtilities accouns for local Gravity
                }
                

                //We are building the spin data 1 a time, so there's no need to interpolate, but might be nice for smoother spin rates between samples
                // A sample past the gyro's last row (or with no gyro file) has no spin.
                Vector3 spinData = i < gyroSamples.Count ? new Vector3((float)gyroSamples[i].X, (float)gyroSamples[i].Y, (float)gyroSamples[i].Z) : Vector3.Zero;
                // Spin is rotated by the same mounting quaternion as the accelerations so both
                // share one frame.
                spinData = Vector3.Transform(spinData, orientationQ);

                // Sensor Y maps to SpinX (inverted by invRoll), Z to SpinY (invYaw) and X to SpinZ
                // (invPitch), each with its own sign.
                sample.SpinX = -spinData.Y * (invRoll ? -1 : 1);
                sample.SpinY = -spinData.Z * (invYaw ? -1 : 1);
                sample.SpinZ = spinData.X * (invPitch ? -1 : 1);

                // Any failure inside this block, including Last or First finding no match, skips
                // only the GPS fields of this sample.
                if (gpsSamples.Count > 0)
                    try
                    {
                        //Assume Sorted Data
                        var pre = gpsSamples.Skip(GPSCounter).Last(f => f.CTS <= acclSamples[i].CTS);
                        // Last and First throw when nothing matches. An accelerometer time before
                        // the first GPS row or at or after the last one therefore leaves this
                        // sample without position, velocity or speed.
                        var post = gpsSamples.Skip(GPSCounter).First(f => f.CTS > acclSamples[i].CTS);
                        // Moves the search start to the lower bracket so later rows scan from
                        // there. IndexOf compares references, so it finds this exact object.
                        GPSCounter = gpsSamples.IndexOf(pre);
                        if (pre != null && post != null)
                        {
                            // Fraction of the way from pre to post. For example, pre 1000, post
                            // 1100 and an accelerometer time of 1025 give dt = 0.25.
                            double dt = (acclSamples[i].CTS - pre.CTS) / (post.CTS - pre.CTS);

                            JalteTorGPS nGPS = new JalteTorGPS();
                            // Interpolating CTS with the same fraction gives back the
                            // accelerometer time, 1025 in the example above.
                            nGPS.CTS = TelemetryUtilities.Lerp(pre.CTS, post.CTS, dt);
                            nGPS.Lat = TelemetryUtilities.Lerp(pre.Lat, post.Lat, dt);
                            nGPS.Long = TelemetryUtilities.Lerp(pre.Long, post.Long, dt);
                            nGPS.Alt = TelemetryUtilities.Lerp(pre.Alt, post.Alt, dt);
                            nGPS.Speed2D = TelemetryUtilities.Lerp(pre.Speed2D, post.Speed2D, dt);
                            nGPS.Speed3D = TelemetryUtilities.Lerp(pre.Speed3D, post.Speed3D, dt);
                            nGPS.VX = TelemetryUtilities.Lerp(pre.VX, post.VX, dt);
                            nGPS.VY = TelemetryUtilities.Lerp(pre.VY, post.VY, dt);
                            nGPS.VZ = TelemetryUtilities.Lerp(pre.VZ, post.VZ, dt);

                            // Position is interpolated latitude, longitude and altitude as read,
                            // and velocity is the interpolated per-row differences computed at
                            // load time.
                            sample.PositionX = nGPS.Lat;
                            sample.PositionY = nGPS.Long;
                            sample.PositionZ = nGPS.Alt;
                            sample.VelocityX = nGPS.VX;
                            sample.VelocityY = nGPS.VY;
                            sample.VelocityZ = nGPS.VZ;
                            sample.Speed = nGPS.Speed2D;
                        }
                    }
                    catch (Exception e)
                    {
                    }

                bool euler = false;
                // Roll, Pitch and Yaw are set only when both orientation and gravity loaded. If
                // either stream is empty, all three keep their defaults.
                if (oriSamples.Count > 0 && gravSamples.Count > 0)
                    //ORI-GRAV-PHASE
                    try
                    {
                        // Same bracketing as GPS. If no bracketing pair is found, the rest of the
                        // block is skipped, so the sample gets no attitude at all.
                        var pre = oriSamples.Skip(OriCounter).Last(f => f.CTS <= acclSamples[i].CTS);
                        var post = oriSamples.Skip(OriCounter).First(f => f.CTS > acclSamples[i].CTS);
                        OriCounter = oriSamples.IndexOf(pre);

                        if (pre != null && post != null)
                        {
                            // The fraction from the example above, 0.25, here weights Slerp so the
                            // result lies a quarter of the way along the arc from pre to post.
                            double dt = (acclSamples[i].CTS - pre.CTS) / (post.CTS - pre.CTS);
                            OriInterp.CTS = TelemetryUtilities.Lerp(pre.CTS, post.CTS, dt);
                            // System.Numerics.Quaternion takes X, Y, Z, W in that order, so the
                            // stored W is passed last.
                            Quaternion pq = new Quaternion((float)pre.X, (float)pre.Y, (float)pre.Z, (float)pre.W);
                            Quaternion post_q = new Quaternion((float)post.X, (float)post.Y, (float)post.Z, (float)post.W);
                            Quaternion interp_pq = Quaternion.Slerp(pq, post_q, (float)dt);
                            OriInterp.X = interp_pq.X;
                            OriInterp.Y = interp_pq.Y;
                            OriInterp.Z = interp_pq.Z;
                            OriInterp.W = interp_pq.W;
                        }

                        // Gravity is bracketed after orientation. If it finds no pair, OriInterp
                        // is already updated for this time, but the sample still gets no Roll,
                        // Pitch or Yaw.
                        var preGrav = gravSamples.Skip(GravCounter).Last(f => f.CTS <= acclSamples[i].CTS);
                        var postGrav = gravSamples.Skip(GravCounter).First(f => f.CTS > acclSamples[i].CTS);
                        GravCounter = gravSamples.IndexOf(preGrav);

                        if (preGrav != null && postGrav != null)
                        {
                            //Interpolate Gravity Vector
                            double dtGrav = (acclSamples[i].CTS - preGrav.CTS) / (postGrav.CTS - preGrav.CTS);
                            GravInterp.CTS = TelemetryUtilities.Lerp(preGrav.CTS, postGrav.CTS, dtGrav);
                            GravInterp.X = TelemetryUtilities.Lerp(preGrav.X, postGrav.X, dtGrav);
                            GravInterp.Y = TelemetryUtilities.Lerp(preGrav.Y, postGrav.Y, dtGrav);
                            GravInterp.Z = TelemetryUtilities.Lerp(preGrav.Z, postGrav.Z, dtGrav);
                        }

                        // Rotated by the mounting quaternion, like the accelerations, before it is
                        // turned into an attitude.
                        Vector3 GravNorm = new Vector3((float)GravInterp.X, (float)GravInterp.Y, (float)GravInterp.Z); //Gravity Normal
                        GravNorm = Vector3.Transform(GravNorm, orientationQ);
                        // The returned quaternion is copied into a Quaternionf so the same
                        // ToEulerAngles can convert it.
                        var HeadingComp = GravFilter.GetQuaternionFromVector(GravNorm);
                        Quaternionf HC = new Quaternionf();
                        HC.X = HeadingComp.X;
                        HC.Y = HeadingComp.Y;
                        HC.Z = HeadingComp.Z;
                        HC.W = HeadingComp.W;
                        Vector3f HC_Euler = ToEulerAngles(HC);


                        // Composes the interpolated camera orientation with the mounting rotation,
                        // so the orientation setting affects the quaternion path as well.
                        Quaternion oriCamIndependentQ = new Quaternion((float)OriInterp.X, (float)OriInterp.Y, (float)OriInterp.Z, (float)OriInterp.W);
                        Quaternion OriQ = Quaternion.Multiply(oriCamIndependentQ, orientationQ);
                        Quaternionf ori_q = new Quaternionf();
                        ori_q.X = OriQ.X;
                        ori_q.Y = OriQ.Y;
                        ori_q.Z = OriQ.Z;
                        ori_q.W = OriQ.W;
                        Vector3f ori_euler = ToEulerAngles(ori_q);


                        // Both branches read the angle slots the same way: Roll takes the negated
                        // asin component (X), and Pitch the negated first atan2 component (Y), of
                        // the converted angles.
                        if (useGravityVector)
                        {
                            //Use Gravity Vector
                            sample.Roll = TelemetryUtilities.AddRadian(-HC_Euler.X, TelemetryUtilities.DegToRad(rollOffset)) * (invRoll ? -1 : 1);
                            // The offset is given in degrees and added in radians through
                            // AddRadian before the invert sign is applied.
                            sample.Pitch = TelemetryUtilities.AddRadian(-HC_Euler.Y, TelemetryUtilities.DegToRad(pitchOffset)) * (invPitch ? -1 : 1);
                        }
                        else
                        {
                            //Use Quaternion convert to Euler
                            sample.Roll = TelemetryUtilities.AddRadian(-ori_euler.X, TelemetryUtilities.DegToRad(rollOffset)) * (invRoll ? -1 : 1);
                            // Same formula as the gravity branch, fed from the quaternion path.
                            sample.Pitch = TelemetryUtilities.AddRadian(-ori_euler.Y, TelemetryUtilities.DegToRad(pitchOffset)) * (invPitch ? -1 : 1);
                        }


                        // Yaw always comes from the quaternion path, whatever useGravityVector
                        // says. Strictly between 90 and 270 (for example 180) it passes through
                        // InvertRadian; at 0, exactly 90 or 270, or above 270, the plain negated
                        // value is used.
                        if(orientation > 90 && orientation < 270 )
                        {
                            sample.Yaw = TelemetryUtilities.InvertRadian(-ori_euler.Z) * (invYaw ? -1 : 1);
                        }
                        else
                        {
                            sample.Yaw = -ori_euler.Z * (invYaw ? -1 : 1);
                        }
                    }
                    catch (Exception e)
                    {
                    }
                // Added even when the GPS or attitude blocks failed, so those fields keep their
                // defaults.
                telemetrySamples.Add(sample);
            }


            // Runs after the last row. It resets the bar and reports the sample count, which
            // equals the accelerometer row count.
            this.Invoke(new Action(() =>
            {
                progressLoad.Value = 0;
                labelInfo.Text = "Loaded Samples: " + telemetrySamples.Count.ToString();
            }));
        }

        /// <summary>
        /// Parses a space-separated text track into samples spaced at the fixed synthFPS. Attitude
        /// comes from Pan, Tilt and Roll in degrees, and position from Px, Py and Pz; no
        /// accelerations or spin are produced. Throws on a bad header or a row whose column count
        /// differs from the header, which faults the task and shows the message.
        /// </summary>
        private void LoadSynthEyes(string path)
        {
            synthSamples = new List<SynthEyes>();
            // 1000 / 23.98 ≈ 41.70 ms between samples.
            telemetrySampleRate = (1000 / synthFPS); //Supposedly only 24hz, we want to convert up 
            // SYNTHEYES MUST USE Pan, Tilt, Roll, Px, Py, Pz



            using StreamReader streamReader = new StreamReader(path);
            string inputLine;

            // Read Header
            string[] header = streamReader.ReadLine().Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

            // Verify Header Object
            if (header.Length > 0 && header[0].Equals("Px"))
            {
            }
            else
            {
                // The first header column must be exactly Px; otherwise nothing is loaded and
                // telemetrySamples is not replaced.
                throw new Exception("Invalid format");
            }

            // Read Input
            while ((inputLine = streamReader.ReadLine()) != null)
            {
                // RemoveEmptyEntries lets runs of spaces act as one separator, so column counts
                // stay aligned with the header.
                string[] values = inputLine.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                SynthEyes sample = new SynthEyes();
                sample.ParseLine(header, values);

                // Add To List
                synthSamples.Add(sample);
            }

            telemetrySamples = new List<TelemetryInfo>();

            for (int i = 0; i < synthSamples.Count; i++)
            {

                this.Invoke(new Action(() =>
                {
                    progressLoad.Value = (int)(((double)100 / synthSamples.Count) * i);
                    labelInfo.Text = "Loading: " + progressLoad.Value.ToString() + "%";
                }));

                // Setup Sample
                TelemetryInfo sample = new TelemetryInfo("JALTETOR");
                sample.IsOnTrack = true;
                // Times come from the row index, not from the file. Row 3 gives 3 × 41.70 = 125.1,
                // truncated to 125.
                sample.PacketTime = (long)(i * (1000 / synthFPS));

                // Tilt becomes Pitch and Pan becomes Yaw, each converted from degrees to radians.
                sample.Pitch = TelemetryUtilities.DegToRad(synthSamples[i].gTilt);
                sample.Roll = TelemetryUtilities.DegToRad(synthSamples[i].gRoll);
                sample.Yaw = TelemetryUtilities.DegToRad(synthSamples[i].gPan);
                
                // Px, Py and Pz are copied unchanged, with no scaling or axis swap.
                sample.PositionX = synthSamples[i].gX;
                sample.PositionY = synthSamples[i].gY;
                sample.PositionZ = synthSamples[i].gZ;
                
                //Impossible to get accurate G-Force from SynthEyes, Gravity misinterpreted as acceleration

                // Commit
                telemetrySamples.Add(sample);
            }

            this.Invoke(new Action(() =>
            {
                progressLoad.Value = 0;
                labelInfo.Text = "Loaded Samples: " + telemetrySamples.Count.ToString();
            }));
        }

        /// <summary>
        /// Reads a text file with three header lines and then comma-separated rows. The first line
        /// must be FRAMERATE followed by a value, the second CHANNELCOUNT followed by a value, and
        /// the third a column header starting with X. Each row becomes a sample tagged VIDEO,
        /// spaced at 1000 / framerate, with scaled accelerations, one spin axis and a vertical
        /// value chosen by the channel count.
        /// </summary>
        private void LoadMotion(string path)
        {
            motionSamples = new List<MotionFlow>();

            using StreamReader streamReader = new StreamReader(path);

            //Read Version Header
            string[] frameRate = streamReader.ReadLine().Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            // A line with only one token, or a first token other than FRAMERATE, aborts the load
            // before any sample list is replaced except motionSamples.
            if (frameRate.Length > 1)
            {
                if (frameRate[0] != "FRAMERATE")
                    throw new Exception("Invalid File");
                // The file's frame rate replaces the default and drives both PacketTime and
                // telemetrySampleRate.
                motionFPS = Double.Parse(frameRate[1], CultureInfo.InvariantCulture);
            }
            else
                throw new Exception("Invalid File");

            //Read Stereo Header
            double cnt = 0;
            string[] channelCount = streamReader.ReadLine().Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            if (channelCount.Length > 1)
            {
                if (channelCount[0] != "CHANNELCOUNT")
                    throw new Exception("Invalid File");
                // Parsed as a double and compared against 2 below to decide which channels feed
                // Vertical.
                cnt = Double.Parse(channelCount[1], CultureInfo.InvariantCulture);
            }
            else
                throw new Exception("Invalid File");



            // Read Header
            string inputLine;
            // Header names are matched exactly by MotionFlow.ParseLine, with no trimming, so
            // spaces after commas make those columns unrecognised.
            string[] header = streamReader.ReadLine().Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            // Verify Header Object
            if (header.Length > 0 && header[0].Equals("X"))
            {
            }
            else
            {
                throw new Exception("Invalid format");
            }

            // Read Input
            while ((inputLine = streamReader.ReadLine()) != null)
            {
                string[] values = inputLine.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                MotionFlow sample = new MotionFlow();
                sample.ParseLine(header, values);

                // Add To List
                motionSamples.Add(sample);
            }

            // With the default 71.940 this gives about 13.90 ms.
            telemetrySampleRate = (1000 / motionFPS);



            telemetrySamples = new List<TelemetryInfo>();

            for (int i = 0; i < motionSamples.Count; i++)
            {

                this.Invoke(new Action(() =>
                {
                    progressLoad.Value = (int)(((double)100 / motionSamples.Count) * i);
                    labelInfo.Text = "Loading: " + progressLoad.Value.ToString() + "%";
                }));

                // Setup Sample
                TelemetryInfo sample = new TelemetryInfo("VIDEO");
                sample.IsOnTrack = true;
                // For example, at 71.940 fps row 10 gives 139.0, stored as 139.
                sample.PacketTime = (long)(i * (1000 / motionFPS));

                // X, Y and Z are scaled by 0.1. Z feeds SpinX and is inverted by invPitch; Y feeds
                // Longitudinal and negated X feeds Lateral.
                sample.SpinX = motionSamples[i].gZ * 0.1 * (invPitch ? -1 : 1);
                sample.Longitudinal = (motionSamples[i].gY) * 0.1 * (invLong ? -1 : 1);
                sample.Lateral = -(motionSamples[i].gX) * 0.1 * (invLat ? -1 : 1);

                // With more than two channels, Vertical is the LFE column. Otherwise it is the
                // mean of RL and RR, for example RL 0.4 and RR 0.2 give 0.3. A column absent from
                // the header stays 0.
                if(cnt > 2)
                {
                    sample.Vertical = (motionSamples[i].gLFE) * 1;
                }
                else
                {
                    sample.Vertical = ((motionSamples[i].gRL + motionSamples[i].gRR) / 2) * 1;
                }

                // Commit
                telemetrySamples.Add(sample);
            }

            this.Invoke(new Action(() =>
            {
                progressLoad.Value = 0;
                labelInfo.Text = "Loaded Samples: " + telemetrySamples.Count.ToString();
            }));
        }


        /// <summary>
        /// Skips a name line, requires a header starting with time, and parses each row into a
        /// PhysicsToolBox sample. It then sets sampleRate to the average spacing in milliseconds.
        /// It does not build telemetrySamples, so export is unaffected.
        /// </summary>
        private void LoadPTBCSV(string path)
        {
            ptbSamples = new List<PhysicsToolBox>();

            using StreamReader streamReader = new StreamReader(path);
            string inputLine;

            //Read Name
            streamReader.ReadLine();

            //Read Header
            string[] header = streamReader.ReadLine().Split(',');

            //Verify Header Object
            if (header.Length > 0 && header[0].Equals("time"))
            {
            }
            else
            {
                throw new Exception("Invalid format");
            }

            //Read Input
            while ((inputLine = streamReader.ReadLine()) != null)
            {
                string[] values = inputLine.Split(',');

                PhysicsToolBox sample = new PhysicsToolBox();
                sample.ParseLine(header, values);

                //Add To List
                ptbSamples.Add(sample);
            }

            //We will set our sampleRate

            List<double> timeDeltas = new List<double>();
            // DateTime.MinValue marks that no earlier row exists, so the first row contributes no
            // delta. Rows at ...:00:000 and ...:00:020 give a delta of 20 ms.
            DateTime lastTime = DateTime.MinValue;
            foreach (var sample in ptbSamples)
            {
                if (lastTime != DateTime.MinValue)
                {
                    timeDeltas.Add((sample.Time - lastTime).TotalMilliseconds);
                }
                lastTime = sample.Time;
            }
            // Fewer than two rows leave timeDeltas empty, and Average throws.
            sampleRate = timeDeltas.Average();
        }




        /// <summary>
        /// Writes the current telemetrySamples and their spacing in one call; the result reflects
        /// whichever loader last replaced these fields.
        /// </summary>
        public void ExportFCR(string path)
        {

            TelemetryUtilities.WriteTelemetryToFile(path, telemetrySamples, (float)telemetrySampleRate);
        }

        private void buttonExport_Click(object sender, EventArgs e)
        {
            // The suggested name keeps the name field's file name without its extension and
            // appends .fcr.
            SaveFileDialog f = new SaveFileDialog
            {
                Title = "Save FCR File...",
                Filter = "*.fcr (*.fcr)|*.fcr",
                FilterIndex = 1,
                FileName = Path.GetFileNameWithoutExtension(name) + ".fcr",
                RestoreDirectory = true
            };

            if (f.ShowDialog() == DialogResult.OK)
            {
                ExportFCR(f.FileName);
            }
        }

        /// <summary>
        /// Each option handler copies its control's value into a field on the UI thread, and a
        /// running loader reads that field on its worker thread.
        /// </summary>
        private void numericPitchOffset_ValueChanged(object sender, EventArgs e)
        {
            pitchOffset = (double)numericPitchOffset.Value;
        }

        private void numericRollOffset_ValueChanged(object sender, EventArgs e)
        {
            rollOffset = (double)numericRollOffset.Value;
        }

        /// <summary>
        /// Also decides the yaw branch in LoadJalteTor.
        /// </summary>
        private void numericOrientation_ValueChanged(object sender, EventArgs e)
        {
            orientation = (double)numericOrientation.Value;
        }

        private void checkFilterAccels_CheckedChanged(object sender, EventArgs e)
        {
            filterAccels = checkFilterAccels.Checked;
        }

        /// <summary>
        /// Only switches the source for Roll and Pitch; Yaw always comes from the orientation
        /// quaternion.
        /// </summary>
        private void checkUseGravityVector_CheckedChanged(object sender, EventArgs e)
        {
            useGravityVector = checkUseGravityVector.Checked;
        }

        private void checkInvYaw_CheckedChanged(object sender, EventArgs e)
        {
            invYaw = checkInvYaw.Checked;
        }

        private void checkInvPitch_CheckedChanged(object sender, EventArgs e)
        {
            invPitch = checkInvPitch.Checked;
        }

        private void checkInvRoll_CheckedChanged(object sender, EventArgs e)
        {
            invRoll = checkInvRoll.Checked;
        }

        private void checkInvLat_CheckedChanged(object sender, EventArgs e)
        {
            invLat = checkInvLat.Checked;
        }

        private void checkInvLong_CheckedChanged(object sender, EventArgs e)
        {
            invLong = checkInvLong.Checked;
        }

        private void checkInvVert_CheckedChanged(object sender, EventArgs e)
        {
            invVert = checkInvVert.Checked;
        }

        private void buttonImportSynth_Click(object sender, EventArgs e)
        {
            // The dialog is captured by the task lambda, which reads its FileName on the worker
            // thread after the dialog has closed.
            OpenFileDialog ofd = new OpenFileDialog
            {
                Title = "Select TXT file...",
                Filter = "*.txt (*.txt)|*.txt",
                FilterIndex = 1,
                RestoreDirectory = true,
            };

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                ShowIfFailed(Task.Factory.StartNew(() =>
                {
                    LoadSynthEyes(ofd.FileName);
                }));
            }
        }

        /// <summary>
        /// Shows in the CSV Info box the exception that ends an import run off the UI thread.
        /// </summary>
        private void ShowIfFailed(Task load)
        {
            // OnlyOnFaulted runs the continuation only when the loader threw.
            // FromCurrentSynchronizationContext runs it on the UI thread because ShowIfFailed is
            // called from click handlers. The task's AggregateException wraps the loader's
            // exception, so InnerException carries its message.
            load.ContinueWith(t => labelInfo.Text = "Cannot load: " + t.Exception.InnerException.Message, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void buttonImportMotion_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog
            {
                Title = "Select TXT file...",
                Filter = "*.txt (*.txt)|*.txt",
                FilterIndex = 1,
                RestoreDirectory = true,
            };

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                ShowIfFailed(Task.Factory.StartNew(() =>
                {
                    LoadMotion(ofd.FileName);
                }));
            }
        }


        /// <summary>
        /// Per-row gyro reading with its rebased timestamp; the gyro CSV loader fills these from
        /// columns 2 to 4.
        /// </summary>
        public class JalteTorGyro
        {
            public double CTS;
            public double X;
            public double Y;
            public double Z;
        }

        /// <summary>
        /// Per-row accelerometer reading. Filtered copies reuse this type but leave CTS at 0.
        /// </summary>
        public class JalteTorAccel
        {
            public double CTS;
            public double X;
            public double Y;
            public double Z;
            public double Temp;
        }

        public class JalteTorGravity
        {
            public double CTS;
            public double X;
            public double Y;
            public double Z;
        }

        /// <summary>
        /// Quaternion components as stored by the orientation loader, after its column swap of Y
        /// and Z.
        /// </summary>
        public class JalteTorOri
        {
            public double CTS;
            public double W;
            public double X;
            public double Y;
            public double Z;
        }

        /// <summary>
        /// Euler angles from ToEulerAngles, in that method's slot order.
        /// </summary>
        public class JalteTorOriEuler
        {
            public double CTS;
            public double X;
            public double Y;
            public double Z;
        }

        /// <summary>
        /// VX, VY and VZ are not read from the file; they are differences between consecutive rows
        /// computed at load time.
        /// </summary>
        public class JalteTorGPS
        {
            public double CTS;
            public double Lat;
            public double Long;
            public double Alt;
            public double Speed2D;
            public double Speed3D;
            public double VX;
            public double VY;
            public double VZ;
        }

        public class JalteTorMotion
        {
            public JalteTorGPS GPS;
            public JalteTorOri Ori;
            public JalteTorAccel Accel;
            public JalteTorGyro Gyro;
        }


        /// <summary>
        /// Holds one row of the space-separated track. Fields whose column is absent from the
        /// header stay 0.
        /// </summary>
        public class SynthEyes
        {
            // Values
            public double gX;
            public double gY;
            public double gZ;

            public double gPan;
            public double gTilt;
            public double gRoll;



            // Methods
            public void ParseLine(string[] header, string[] value)
            {
                // Verify Header
                if (header.Length != value.Length)
                {
                    // A row with more or fewer columns than the header throws, which ends the
                    // whole load.
                    throw new Exception("ParseLine: Header and Value Length do not match");
                }

                // Parse Values
                for (int i = 0; i < header.Length; i++)
                {
                    // Header names and values are trimmed here, unlike the other two parsers.
                    // Unknown columns are ignored, and a repeated column name keeps the value from
                    // its last occurrence.
                    switch (header[i].Trim())
                    {
                        case "Px":
                            gX = Double.Parse(value[i].Trim(), CultureInfo.InvariantCulture);
                            break;
                        case "Py":
                            gY = Double.Parse(value[i].Trim(), CultureInfo.InvariantCulture);
                            break;
                        case "Pz":
                            gZ = Double.Parse(value[i].Trim(), CultureInfo.InvariantCulture);
                            break;
                        case "Pan":
                            gPan = Double.Parse(value[i].Trim(), CultureInfo.InvariantCulture);
                            break;
                        case "Tilt":
                            gTilt = Double.Parse(value[i].Trim(), CultureInfo.InvariantCulture);
                            break;
                        case "Roll":
                            gRoll = Double.Parse(value[i].Trim(), CultureInfo.InvariantCulture);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Holds one row of the Motion text. Values are parsed with the invariant culture, so a
        /// period is the decimal separator.
        /// </summary>
        public class MotionFlow
        {
            // Values
            public double gX;
            public double gY;
            public double gZ;

            public double gFL;
            public double gFR;
            public double gFC;
            public double gLFE;
            public double gRL;
            public double gRR;



            // Methods
            public void ParseLine(string[] header, string[] value)
            {
                // Verify Header
                if (header.Length != value.Length)
                {
                    throw new Exception("ParseLine: Header and Value Length do not match");
                }

                // Parse Values
                for (int i = 0; i < header.Length; i++)
                {
                    // Exact, case-sensitive match; unknown columns are ignored.
                    switch (header[i])
                    {
                        case "X":
                            gX = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;
                        case "Y":
                            gY = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;
                        case "Z":
                            gZ = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;

                        case "FL":
                            gFL = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;
                        case "FR":
                            gFR = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;
                        case "FC":
                            gFC = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;
                        case "LFE":
                            gLFE = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;
                        case "RL":
                            gRL = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;
                        case "RR":
                            gRR = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// One row of the PhysicsToolBox CSV; only the columns named in the header are filled.
        /// </summary>
        public class PhysicsToolBox
        {
            // Values
            public DateTime Time;
            public double Azimuth;
            public double Pitch;
            public double Roll;
            public double gFx;
            public double gFy;
            public double gFz;
            public double ax;
            public double ay;
            public double az;
            public double wx;
            public double wy;
            public double wz;



            // Methods
            public void ParseLine(string[] header, string[] value)
            {
                // Verify Header
                if (header.Length != value.Length)
                {
                    throw new Exception("ParseLine: Header and Value Length do not match");
                }

                // Parse Values
                for (int i = 0; i < header.Length; i++)
                {
                    switch (header[i])
                    {
                        case "time":
                            // The format has no AM/PM or date part, so every Time shares one date
                            // and deltas span only the time of day.
                            Time = DateTime.ParseExact(value[i], @"hh:mm:ss:fff", CultureInfo.InvariantCulture);
                            break;
                        case "Azimuth":
                            Azimuth = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;
                        case "Pitch":
                            Pitch = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;
                        case "Roll":
                            Roll = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;


                        case "gFx":
                            gFx = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;
                        case "gFy":
                            gFy = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;
                        case "gFz":
                            gFz = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;
                        case "ax":
                            ax = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;
                        case "ay":
                            ay = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;
                        case "az":
                            az = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;


                        case "wx":
                            wx = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;
                        case "wy":
                            wy = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;
                        case "wz":
                            wz = Double.Parse(value[i], CultureInfo.InvariantCulture);
                            break;
                    }
                }
            }
        }


        #region Form Designer

        /// <summary>
        /// Disposes designer components, if any, before the form itself; components stays null
        /// unless designer code creates it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private Button buttonOpen;
        private Button buttonExport;
        private GroupBox groupOptions;
        private GroupBox groupInfo;
        /// <summary>
        /// Written by loaders through Invoke with progress and counts, and by ShowIfFailed with an
        /// error message.
        /// </summary>
        private Label labelInfo;
        /// <summary>
        /// Set to each loader's percentage during a load and reset to 0 when it finishes.
        /// </summary>
        private ProgressBar progressLoad;
        private CheckBox checkUseGravityVector;
        private CheckBox checkFilterAccels;
        private Label labelRollOffsetDeg;
        private Label labelRollOffset;
        private NumericUpDown numericRollOffset;
        private Label labelPitchOffsetDeg;
        private Label labelPitchOffset;
        private NumericUpDown numericPitchOffset;
        private Label labelOrientationDeg;
        private Label labelOrientation;
        private NumericUpDown numericOrientation;
        private CheckBox checkInvVert;
        private CheckBox checkInvRoll;
        private CheckBox checkInvLong;
        private CheckBox checkInvPitch;
        private CheckBox checkInvYaw;
        private CheckBox checkInvLat;
        private Button buttonImportSynth;
        private Button buttonImportMotion;

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.buttonOpen = new System.Windows.Forms.Button();
            this.buttonExport = new System.Windows.Forms.Button();
            this.groupOptions = new System.Windows.Forms.GroupBox();
            this.checkInvVert = new System.Windows.Forms.CheckBox();
            this.checkInvRoll = new System.Windows.Forms.CheckBox();
            this.checkInvLong = new System.Windows.Forms.CheckBox();
            this.checkInvPitch = new System.Windows.Forms.CheckBox();
            this.checkInvYaw = new System.Windows.Forms.CheckBox();
            this.checkInvLat = new System.Windows.Forms.CheckBox();
            this.labelOrientationDeg = new System.Windows.Forms.Label();
            this.labelOrientation = new System.Windows.Forms.Label();
            this.numericOrientation = new System.Windows.Forms.NumericUpDown();
            this.checkUseGravityVector = new System.Windows.Forms.CheckBox();
            this.checkFilterAccels = new System.Windows.Forms.CheckBox();
            this.labelRollOffsetDeg = new System.Windows.Forms.Label();
            this.labelRollOffset = new System.Windows.Forms.Label();
            this.numericRollOffset = new System.Windows.Forms.NumericUpDown();
            this.labelPitchOffsetDeg = new System.Windows.Forms.Label();
            this.labelPitchOffset = new System.Windows.Forms.Label();
            this.numericPitchOffset = new System.Windows.Forms.NumericUpDown();
            this.groupInfo = new System.Windows.Forms.GroupBox();
            this.labelInfo = new System.Windows.Forms.Label();
            this.progressLoad = new System.Windows.Forms.ProgressBar();
            this.buttonImportSynth = new System.Windows.Forms.Button();
            this.buttonImportMotion = new System.Windows.Forms.Button();
            this.groupOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericOrientation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericRollOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericPitchOffset)).BeginInit();
            this.groupInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOpen
            // 
            this.buttonOpen.Location = new System.Drawing.Point(12, 12);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new System.Drawing.Size(96, 26);
            this.buttonOpen.TabIndex = 26;
            this.buttonOpen.Text = "Import CSV...";
            this.buttonOpen.UseVisualStyleBackColor = true;
            this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
            // 
            // buttonExport
            // 
            this.buttonExport.Location = new System.Drawing.Point(12, 110);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Size = new System.Drawing.Size(96, 26);
            this.buttonExport.TabIndex = 27;
            this.buttonExport.Text = "Export FCR...";
            this.buttonExport.UseVisualStyleBackColor = true;
            this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
            // 
            // groupOptions
            // 
            this.groupOptions.Controls.Add(this.checkInvVert);
            this.groupOptions.Controls.Add(this.checkInvRoll);
            this.groupOptions.Controls.Add(this.checkInvLong);
            this.groupOptions.Controls.Add(this.checkInvPitch);
            this.groupOptions.Controls.Add(this.checkInvYaw);
            this.groupOptions.Controls.Add(this.checkInvLat);
            this.groupOptions.Controls.Add(this.labelOrientationDeg);
            this.groupOptions.Controls.Add(this.labelOrientation);
            this.groupOptions.Controls.Add(this.numericOrientation);
            this.groupOptions.Controls.Add(this.checkUseGravityVector);
            this.groupOptions.Controls.Add(this.checkFilterAccels);
            this.groupOptions.Controls.Add(this.labelRollOffsetDeg);
            this.groupOptions.Controls.Add(this.labelRollOffset);
            this.groupOptions.Controls.Add(this.numericRollOffset);
            this.groupOptions.Controls.Add(this.labelPitchOffsetDeg);
            this.groupOptions.Controls.Add(this.labelPitchOffset);
            this.groupOptions.Controls.Add(this.numericPitchOffset);
            this.groupOptions.Location = new System.Drawing.Point(114, 110);
            this.groupOptions.Name = "groupOptions";
            this.groupOptions.Size = new System.Drawing.Size(265, 203);
            this.groupOptions.TabIndex = 28;
            this.groupOptions.TabStop = false;
            this.groupOptions.Text = "Import Options";
            // 
            // checkInvVert
            // 
            this.checkInvVert.AutoSize = true;
            this.checkInvVert.Location = new System.Drawing.Point(189, 154);
            this.checkInvVert.Name = "checkInvVert";
            this.checkInvVert.Size = new System.Drawing.Size(63, 17);
            this.checkInvVert.TabIndex = 55;
            this.checkInvVert.Text = "Inv Vert";
            this.checkInvVert.UseVisualStyleBackColor = true;
            this.checkInvVert.CheckedChanged += new System.EventHandler(this.checkInvVert_CheckedChanged);
            // 
            // checkInvRoll
            // 
            this.checkInvRoll.AutoSize = true;
            this.checkInvRoll.Location = new System.Drawing.Point(189, 77);
            this.checkInvRoll.Name = "checkInvRoll";
            this.checkInvRoll.Size = new System.Drawing.Size(62, 17);
            this.checkInvRoll.TabIndex = 52;
            this.checkInvRoll.Text = "Inv Roll";
            this.checkInvRoll.UseVisualStyleBackColor = true;
            this.checkInvRoll.CheckedChanged += new System.EventHandler(this.checkInvRoll_CheckedChanged);
            // 
            // checkInvLong
            // 
            this.checkInvLong.AutoSize = true;
            this.checkInvLong.Location = new System.Drawing.Point(189, 128);
            this.checkInvLong.Name = "checkInvLong";
            this.checkInvLong.Size = new System.Drawing.Size(68, 17);
            this.checkInvLong.TabIndex = 54;
            this.checkInvLong.Text = "Inv Long";
            this.checkInvLong.UseVisualStyleBackColor = true;
            this.checkInvLong.CheckedChanged += new System.EventHandler(this.checkInvLong_CheckedChanged);
            // 
            // checkInvPitch
            // 
            this.checkInvPitch.AutoSize = true;
            this.checkInvPitch.Location = new System.Drawing.Point(189, 51);
            this.checkInvPitch.Name = "checkInvPitch";
            this.checkInvPitch.Size = new System.Drawing.Size(68, 17);
            this.checkInvPitch.TabIndex = 51;
            this.checkInvPitch.Text = "Inv Pitch";
            this.checkInvPitch.UseVisualStyleBackColor = true;
            this.checkInvPitch.CheckedChanged += new System.EventHandler(this.checkInvPitch_CheckedChanged);
            // 
            // checkInvYaw
            // 
            this.checkInvYaw.AutoSize = true;
            this.checkInvYaw.Location = new System.Drawing.Point(189, 25);
            this.checkInvYaw.Name = "checkInvYaw";
            this.checkInvYaw.Size = new System.Drawing.Size(65, 17);
            this.checkInvYaw.TabIndex = 50;
            this.checkInvYaw.Text = "Inv Yaw";
            this.checkInvYaw.UseVisualStyleBackColor = true;
            this.checkInvYaw.CheckedChanged += new System.EventHandler(this.checkInvYaw_CheckedChanged);
            // 
            // checkInvLat
            // 
            this.checkInvLat.AutoSize = true;
            this.checkInvLat.Location = new System.Drawing.Point(189, 102);
            this.checkInvLat.Name = "checkInvLat";
            this.checkInvLat.Size = new System.Drawing.Size(59, 17);
            this.checkInvLat.TabIndex = 53;
            this.checkInvLat.Text = "Inv Lat";
            this.checkInvLat.UseVisualStyleBackColor = true;
            this.checkInvLat.CheckedChanged += new System.EventHandler(this.checkInvLat_CheckedChanged);
            // 
            // labelOrientationDeg
            // 
            this.labelOrientationDeg.AutoSize = true;
            this.labelOrientationDeg.Location = new System.Drawing.Point(144, 26);
            this.labelOrientationDeg.Name = "labelOrientationDeg";
            this.labelOrientationDeg.Size = new System.Drawing.Size(27, 13);
            this.labelOrientationDeg.TabIndex = 49;
            this.labelOrientationDeg.Text = "Deg";
            // 
            // labelOrientation
            // 
            this.labelOrientation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelOrientation.Location = new System.Drawing.Point(6, 26);
            this.labelOrientation.Name = "labelOrientation";
            this.labelOrientation.Size = new System.Drawing.Size(74, 17);
            this.labelOrientation.TabIndex = 48;
            this.labelOrientation.Text = "Orientation:";
            this.labelOrientation.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // numericOrientation
            // 
            this.numericOrientation.DecimalPlaces = 1;
            this.numericOrientation.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numericOrientation.Location = new System.Drawing.Point(86, 24);
            this.numericOrientation.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.numericOrientation.Name = "numericOrientation";
            this.numericOrientation.Size = new System.Drawing.Size(52, 20);
            this.numericOrientation.TabIndex = 47;
            this.numericOrientation.ValueChanged += new System.EventHandler(this.numericOrientation_ValueChanged);
            // 
            // checkUseGravityVector
            // 
            this.checkUseGravityVector.AutoSize = true;
            this.checkUseGravityVector.Checked = true;
            this.checkUseGravityVector.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkUseGravityVector.Location = new System.Drawing.Point(23, 125);
            this.checkUseGravityVector.Name = "checkUseGravityVector";
            this.checkUseGravityVector.Size = new System.Drawing.Size(115, 17);
            this.checkUseGravityVector.TabIndex = 46;
            this.checkUseGravityVector.Text = "Use Gravity Vector";
            this.checkUseGravityVector.UseVisualStyleBackColor = true;
            this.checkUseGravityVector.CheckedChanged += new System.EventHandler(this.checkUseGravityVector_CheckedChanged);
            // 
            // checkFilterAccels
            // 
            this.checkFilterAccels.AutoSize = true;
            this.checkFilterAccels.Checked = true;
            this.checkFilterAccels.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkFilterAccels.Location = new System.Drawing.Point(23, 102);
            this.checkFilterAccels.Name = "checkFilterAccels";
            this.checkFilterAccels.Size = new System.Drawing.Size(115, 17);
            this.checkFilterAccels.TabIndex = 45;
            this.checkFilterAccels.Text = "Filter Accelerations";
            this.checkFilterAccels.UseVisualStyleBackColor = true;
            this.checkFilterAccels.CheckedChanged += new System.EventHandler(this.checkFilterAccels_CheckedChanged);
            // 
            // labelRollOffsetDeg
            // 
            this.labelRollOffsetDeg.AutoSize = true;
            this.labelRollOffsetDeg.Location = new System.Drawing.Point(144, 78);
            this.labelRollOffsetDeg.Name = "labelRollOffsetDeg";
            this.labelRollOffsetDeg.Size = new System.Drawing.Size(27, 13);
            this.labelRollOffsetDeg.TabIndex = 44;
            this.labelRollOffsetDeg.Text = "Deg";
            // 
            // labelRollOffset
            // 
            this.labelRollOffset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelRollOffset.Location = new System.Drawing.Point(6, 78);
            this.labelRollOffset.Name = "labelRollOffset";
            this.labelRollOffset.Size = new System.Drawing.Size(74, 17);
            this.labelRollOffset.TabIndex = 43;
            this.labelRollOffset.Text = "Roll Offset:";
            this.labelRollOffset.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // numericRollOffset
            // 
            this.numericRollOffset.DecimalPlaces = 1;
            this.numericRollOffset.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numericRollOffset.Location = new System.Drawing.Point(86, 76);
            this.numericRollOffset.Maximum = new decimal(new int[] {
            180,
            0,
            0,
            0});
            this.numericRollOffset.Minimum = new decimal(new int[] {
            180,
            0,
            0,
            -2147483648});
            this.numericRollOffset.Name = "numericRollOffset";
            this.numericRollOffset.Size = new System.Drawing.Size(52, 20);
            this.numericRollOffset.TabIndex = 42;
            this.numericRollOffset.ValueChanged += new System.EventHandler(this.numericRollOffset_ValueChanged);
            // 
            // labelPitchOffsetDeg
            // 
            this.labelPitchOffsetDeg.AutoSize = true;
            this.labelPitchOffsetDeg.Location = new System.Drawing.Point(144, 52);
            this.labelPitchOffsetDeg.Name = "labelPitchOffsetDeg";
            this.labelPitchOffsetDeg.Size = new System.Drawing.Size(27, 13);
            this.labelPitchOffsetDeg.TabIndex = 41;
            this.labelPitchOffsetDeg.Text = "Deg";
            // 
            // labelPitchOffset
            // 
            this.labelPitchOffset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelPitchOffset.Location = new System.Drawing.Point(6, 52);
            this.labelPitchOffset.Name = "labelPitchOffset";
            this.labelPitchOffset.Size = new System.Drawing.Size(74, 17);
            this.labelPitchOffset.TabIndex = 40;
            this.labelPitchOffset.Text = "Pitch Offset:";
            this.labelPitchOffset.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // numericPitchOffset
            // 
            this.numericPitchOffset.DecimalPlaces = 1;
            this.numericPitchOffset.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numericPitchOffset.Location = new System.Drawing.Point(86, 50);
            this.numericPitchOffset.Maximum = new decimal(new int[] {
            180,
            0,
            0,
            0});
            this.numericPitchOffset.Minimum = new decimal(new int[] {
            180,
            0,
            0,
            -2147483648});
            this.numericPitchOffset.Name = "numericPitchOffset";
            this.numericPitchOffset.Size = new System.Drawing.Size(52, 20);
            this.numericPitchOffset.TabIndex = 39;
            this.numericPitchOffset.ValueChanged += new System.EventHandler(this.numericPitchOffset_ValueChanged);
            // 
            // groupInfo
            // 
            this.groupInfo.Controls.Add(this.labelInfo);
            this.groupInfo.Location = new System.Drawing.Point(114, 44);
            this.groupInfo.Name = "groupInfo";
            this.groupInfo.Size = new System.Drawing.Size(265, 56);
            this.groupInfo.TabIndex = 29;
            this.groupInfo.TabStop = false;
            this.groupInfo.Text = "CSV Info";
            // 
            // labelInfo
            // 
            this.labelInfo.AutoSize = true;
            this.labelInfo.Location = new System.Drawing.Point(6, 16);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(25, 13);
            this.labelInfo.TabIndex = 0;
            this.labelInfo.Text = "Info";
            // 
            // progressLoad
            // 
            this.progressLoad.Location = new System.Drawing.Point(114, 12);
            this.progressLoad.Name = "progressLoad";
            this.progressLoad.Size = new System.Drawing.Size(265, 22);
            this.progressLoad.TabIndex = 30;
            // 
            // buttonImportSynth
            // 
            this.buttonImportSynth.Location = new System.Drawing.Point(12, 42);
            this.buttonImportSynth.Name = "buttonImportSynth";
            this.buttonImportSynth.Size = new System.Drawing.Size(96, 26);
            this.buttonImportSynth.TabIndex = 31;
            this.buttonImportSynth.Text = "Import Synth...";
            this.buttonImportSynth.UseVisualStyleBackColor = true;
            this.buttonImportSynth.Click += new System.EventHandler(this.buttonImportSynth_Click);
            // 
            // buttonImportMotion
            // 
            this.buttonImportMotion.Location = new System.Drawing.Point(12, 74);
            this.buttonImportMotion.Name = "buttonImportMotion";
            this.buttonImportMotion.Size = new System.Drawing.Size(96, 25);
            this.buttonImportMotion.TabIndex = 32;
            this.buttonImportMotion.Text = "Import Motion...";
            this.buttonImportMotion.UseVisualStyleBackColor = true;
            this.buttonImportMotion.Click += new System.EventHandler(this.buttonImportMotion_Click);
            // 
            // Converter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(395, 325);
            this.Controls.Add(this.buttonImportMotion);
            this.Controls.Add(this.buttonImportSynth);
            this.Controls.Add(this.progressLoad);
            this.Controls.Add(this.groupInfo);
            this.Controls.Add(this.groupOptions);
            this.Controls.Add(this.buttonExport);
            this.Controls.Add(this.buttonOpen);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Converter";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "CSV to FCR Converter [goprotelemetryextractor.com]";
            this.groupOptions.ResumeLayout(false);
            this.groupOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericOrientation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericRollOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericPitchOffset)).EndInit();
            this.groupInfo.ResumeLayout(false);
            this.groupInfo.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        #endregion
    }
}
