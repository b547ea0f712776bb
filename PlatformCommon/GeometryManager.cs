using System;
using System.Linq;
using System.Windows.Media.Media3D;
using PlatformCommon.Geometry.Solvers.Common;

namespace PlatformCommon
{
    /// <summary>
    /// The platform's kinematics (see GeometryConfiguration): InverseKinematic turns a pose into
    /// strut positions (StrutPosition), ForwardKinematic turns strut positions back into the pose
    /// (Info). Yaw is the rotation drive's, so it does not move the struts.
    /// </summary>
    public class GeometryManager
    {
        public GeometryConfiguration Configuration;
        /// <summary>The last pose: what InverseKinematic commanded (after its limits) or ForwardKinematic found.</summary>
        public GeometryInfo Info = new GeometryInfo();
        public double[] StrutPosition;
        public bool IsPitchLimited;
        public bool IsRollLimited;
        public bool IsHeaveLimited;
        public bool IsStrutLimited;
        readonly bool stroke;
        bool closed;

        /// <param name="stroke">Strut positions are strokes (what the servos take, StrutCenterInches
        /// at the centre pose); otherwise joint-to-joint lengths.</param>
        public GeometryManager(GeometryConfiguration configuration, bool stroke)
        {
            Configuration = configuration;
            this.stroke = stroke;
            StrutPosition = new double[configuration.StrutCount];
        }

        /// <summary>The calibrated stroke and the centre the struts take at the centre pose.</summary>
        public void SetCalibration(double calibrationInches, double centerInches)
        {
            Configuration.StrutCalibrationInches = calibrationInches;
            Configuration.StrutCenterInches = centerInches;
        }

        /// <summary>After Close the kinematics answer no more poses.</summary>
        public void Close()
        {
            closed = true;
        }

        /// <summary>Where a platform point is for a pose: roll about Z, then pitch about X, then up by leg height and heave.</summary>
        Vector3D Place(Vector3D p, double pitchDegrees, double rollDegrees, double heaveInches)
        {
            double pitch = pitchDegrees * Math.PI / 180, roll = rollDegrees * Math.PI / 180;
            double x = p.X * Math.Cos(roll) + p.Y * Math.Sin(roll);
            double y = -p.X * Math.Sin(roll) + p.Y * Math.Cos(roll);
            return new Vector3D(x, y * Math.Cos(pitch) - p.Z * Math.Sin(pitch) + Configuration.LegHeightInches + heaveInches,
                y * Math.Sin(pitch) + p.Z * Math.Cos(pitch));
        }

        double Length(int strut, double pitch, double roll, double heave)
        {
            return (Place(Configuration.PlatformJointPoints[strut], pitch, roll, heave) - Configuration.BaseJointPoints[strut]).Length;
        }

        /// <summary>The strut's stroke for a joint-to-joint length.</summary>
        double Stroke(int strut, double length)
        {
            return Configuration.StrutCenterInches + length - Length(strut, 0, 0, 0);
        }

        double Output(int strut, double pitch, double roll, double heave)
        {
            double length = Length(strut, pitch, roll, heave);
            return stroke ? Stroke(strut, length) : length;
        }

        /// <summary>The usable stroke: bottom and top limits, the calibration, narrowed to the usage around the centre.</summary>
        double StrutBottomInches
        {
            get
            {
                var c = Configuration;
                return c.StrutCenterInches - (c.StrutCenterInches - (c.StrutMinInches + c.StrutBottomLimitInches)) * c.StrutUsagePercentage / 100;
            }
        }

        double StrutTopInches
        {
            get
            {
                var c = Configuration;
                double top = (c.StrutCalibrationInches > 0 ? Math.Min(c.StrutMaxInches, c.StrutCalibrationInches) : c.StrutMaxInches) - c.StrutTopLimitInches;
                return c.StrutCenterInches + (top - c.StrutCenterInches) * c.StrutUsagePercentage / 100;
            }
        }

        static double Clip(double value, double min, double max, ref bool limited)
        {
            if (value < min || value > max)
            {
                limited = true;
                return Math.Max(min, Math.Min(max, value));
            }
            return value;
        }

        /// <summary>
        /// The strut positions for a pose. limitPose keeps pitch, roll and heave inside their limits;
        /// limitStruts keeps the nose clear and each strut inside its usable stroke; fudge adds the
        /// fudges. A limit that acts sets its flag. Returns false when a limit acted (or after Close).
        /// </summary>
        public bool InverseKinematic(GeometryInfo pose, bool limitPose, bool limitStruts, bool fudge)
        {
            if (closed)
                return false;
            var c = Configuration;
            double pitch = pose.PitchDegrees, roll = pose.RollDegrees, heave = pose.HeaveInches;
            bool pitchLimited = false, rollLimited = false, heaveLimited = false, strutLimited = false;
            if (fudge)
            {
                roll += roll < 0 ? -c.FudgeRollLeft : roll > 0 ? c.FudgeRollRight : 0;
                pitch += pitch < 0 ? -c.FudgePitchDown : pitch > 0 ? c.FudgePitchUp : 0;
            }
            if (limitPose)
            {
                pitch = Clip(pitch, c.PitchMinDegrees, c.PitchMaxDegrees, ref pitchLimited);
                roll = Clip(roll, c.RollMinDegrees, c.RollMaxDegrees, ref rollLimited);
                heave = Clip(heave, c.HeaveMinInches, c.HeaveMaxInches, ref heaveLimited);
            }
            if (limitStruts && c.HasNoseIntersection)
            {
                double below = c.BaseNosePoint.Y - Place(c.PlatformNosePoint, pitch, roll, heave).Y;
                if (below > 0)
                {
                    heave += below;
                    heaveLimited = true;
                }
            }
            var positions = new double[c.StrutCount];
            for (int i = 0; i < c.StrutCount; i++)
            {
                double s = Stroke(i, Length(i, pitch, roll, heave));
                if (limitStruts)
                    s = Clip(s, StrutBottomInches, StrutTopInches, ref strutLimited);
                positions[i] = stroke ? s : s - c.StrutCenterInches + Length(i, 0, 0, 0);
            }
            StrutPosition = positions;
            Info = new GeometryInfo { PitchDegrees = pitch, RollDegrees = roll, YawDegrees = pose.YawDegrees, HeaveInches = heave };
            IsPitchLimited = pitchLimited;
            IsRollLimited = rollLimited;
            IsHeaveLimited = heaveLimited;
            IsStrutLimited = strutLimited;
            return !(pitchLimited || rollLimited || heaveLimited || strutLimited);
        }

        /// <summary>
        /// The pose that gives these strut positions, solved from the last pose: pitch, roll and
        /// heave with three or more struts, pitch and roll with two, heave with one. Sets Info;
        /// false when it does not converge (or after Close).
        /// </summary>
        public bool ForwardKinematic(double[] strutPositions)
        {
            if (closed)
                return false;
            int unknowns = Math.Min(3, Configuration.StrutCount);
            Func<double[], double[]> pose = x => unknowns == 1 ? new[] { 0, 0, x[0] } : new[] { x[0], x[1], unknowns == 3 ? x[2] : 0 };
            double[] start = unknowns == 1 ? new[] { Info.HeaveInches } : new[] { Info.PitchDegrees, Info.RollDegrees, Info.HeaveInches }.Take(unknowns).ToArray();
            double[] solution = NewtonSolver.Solve(x =>
            {
                double[] p = pose(x);
                return Enumerable.Range(0, Configuration.StrutCount).Select(i => Output(i, p[0], p[1], p[2]) - strutPositions[i]).ToArray();
            }, start, out bool converged);
            double[] found = pose(solution);
            Info = new GeometryInfo { PitchDegrees = found[0], RollDegrees = found[1], YawDegrees = Info.YawDegrees, HeaveInches = found[2] };
            return converged;
        }
    }
}
