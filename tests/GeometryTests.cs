using System.Windows.Media.Media3D;
using PlatformCommon;
using Xunit;

namespace ForceControl.Tests
{
    public class GeometryTests
    {
        /// <summary>The three-strut 401CR geometry the K01 base sets up.</summary>
        static GeometryConfiguration Base401CR()
        {
            return new GeometryConfiguration
            {
                StrutCount = 3,
                StrutMinInches = 0,
                StrutMaxInches = 12,
                StrutCenterInches = 6,
                LegHeightInches = 30,
                PitchMinDegrees = -15,
                PitchMaxDegrees = 15,
                RollMinDegrees = -15,
                RollMaxDegrees = 15,
                HeaveMinInches = -5,
                HeaveMaxInches = 5,
                BaseJointPoints = new[] { new Vector3D(-14.5, 0, 20), new Vector3D(14.5, 0, 20), new Vector3D(0, 0, -20) },
                PlatformJointPoints = new[] { new Vector3D(-10, 0, 20), new Vector3D(10, 0, 20), new Vector3D(0, 0, -20) },
            };
        }

        [Fact]
        public void InverseThenForwardReturnsThePose()
        {
            var geometry = new GeometryManager(new GeometryConfiguration(Base401CR()), true);
            var forward = new GeometryManager(new GeometryConfiguration(Base401CR()), true);

            Assert.True(geometry.InverseKinematic(new GeometryInfo { PitchDegrees = 5, RollDegrees = -3, HeaveInches = 1.5 }, true, true, true));
            Assert.True(forward.ForwardKinematic(geometry.StrutPosition));

            Assert.Equal(5, forward.Info.PitchDegrees, 6);
            Assert.Equal(-3, forward.Info.RollDegrees, 6);
            Assert.Equal(1.5, forward.Info.HeaveInches, 6);
        }

        [Fact]
        public void ClippedPoseSetsTheLimitFlags()
        {
            var config = Base401CR();
            var geometry = new GeometryManager(config, true);
            // The calibration narrows the usable stroke to 0..8 inches around a centre of 4.
            geometry.SetCalibration(8, 4);

            Assert.False(geometry.InverseKinematic(new GeometryInfo { PitchDegrees = 25, RollDegrees = -2, HeaveInches = 3 }, true, true, false));

            Assert.True(geometry.IsPitchLimited);
            Assert.False(geometry.IsRollLimited);
            Assert.False(geometry.IsHeaveLimited);
            Assert.True(geometry.IsStrutLimited);
            Assert.Equal(15, geometry.Info.PitchDegrees);
            Assert.All(geometry.StrutPosition, s => Assert.InRange(s, 0, 8));

            Assert.True(geometry.InverseKinematic(new GeometryInfo { PitchDegrees = 2 }, true, true, false));
            Assert.False(geometry.IsPitchLimited || geometry.IsStrutLimited);
        }
    }
}
