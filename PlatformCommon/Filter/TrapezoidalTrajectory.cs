using System;

namespace PlatformCommon.Filter
{
    /// <summary>
    /// Moves a position towards a target with a trapezoidal velocity profile: accelerates at most
    /// at acceleration, runs at most at velocity and brakes at deceleration so that it stops on the
    /// target (velocity exactly 0 there). Each Update is one sample step.
    /// </summary>
    public class TrapezoidalTrajectory
    {
        double dt = 0.001;
        double maxVelocity = 1, acceleration = 1, deceleration = 1;
        bool limitVelocity = true, limitAcceleration = true, limitDeceleration = true;
        double position, velocity;

        /// <summary>The time of one sample step, in ms when milliseconds, else in seconds.</summary>
        public void SetSampleRate(double sampleTime, bool milliseconds)
        {
            dt = milliseconds ? sampleTime / 1000.0 : sampleTime;
        }

        /// <summary>Limits in units/s and units/s²; a limit whose flag is false is not applied.</summary>
        public void Configure(double velocity, double acceleration, double deceleration, bool limitVelocity, bool limitAcceleration, bool limitDeceleration)
        {
            maxVelocity = velocity;
            this.acceleration = acceleration;
            this.deceleration = deceleration;
            this.limitVelocity = limitVelocity;
            this.limitAcceleration = limitAcceleration;
            this.limitDeceleration = limitDeceleration;
        }

        public double Update(double target)
        {
            double error = target - position;
            double wanted = Math.Sign(error) * Math.Min(limitVelocity ? maxVelocity : double.MaxValue,
                limitDeceleration ? Math.Sqrt(2 * deceleration * Math.Abs(error)) : double.MaxValue);
            bool speedingUp = Math.Abs(wanted) > Math.Abs(velocity) && Math.Sign(wanted) != -Math.Sign(velocity);
            double step = speedingUp ? (limitAcceleration ? acceleration * dt : double.MaxValue)
                                     : (limitDeceleration ? deceleration * dt : double.MaxValue);
            velocity += Math.Max(-step, Math.Min(step, wanted - velocity));
            double move = velocity * dt;
            if (Math.Abs(move) >= Math.Abs(error) && Math.Sign(move) != -Math.Sign(error))
            {
                position = target;
                velocity = 0;
            }
            else
                position += move;
            return position;
        }

        public double GetVelocity()
        {
            return velocity;
        }

        public void Reset()
        {
            position = 0;
            velocity = 0;
        }
    }
}
