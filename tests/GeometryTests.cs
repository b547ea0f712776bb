/*
 * Exercises the BraviLia geometry built by SetUp. A pose taken through InverseKinematic and back
 * through ForwardKinematic must come out unchanged. A pose past the pitch limit, under a narrowed
 * calibration, must be clipped and flagged, and a later pose within limits must clear the flags.
 */
using PlatformCommon;
using Xunit;

namespace ForceControl.Tests
{
    public class GeometryTests
    {
        /// <summary>A BraviLia set up as far as its geometry: the joints and limits the K01 base gives the 401CR.</summary>
        static Platforms.Variant.BraviLia.Platform SetUp()
        {
            var platform = new Platforms.Variant.BraviLia.Platform { Name = "GeometryTest" };
            platform.SetupSettings();
            platform.SetupConfiguration();
            platform.SetupServosBase();
            platform.SetupServos();
            platform.SetupGeometry();
            return platform;
        }

        [Fact]
        public void InverseThenForwardReturnsThePose()
        {
            var platform = SetUp();

            Assert.True(platform.Geometry.InverseKinematic(new GeometryInfo { PitchDegrees = 5, RollDegrees = -3, HeaveInches = 1.5 }, true, true, true));
            // The strut lengths from the inverse pass are fed straight back in. The forward pass
            // must then reproduce pitch 5, roll -3 and heave 1.5 to six decimal places.
            Assert.True(platform.GeometryForward.ForwardKinematic(platform.Geometry.StrutPosition));

            Assert.Equal(5, platform.GeometryForward.Info.PitchDegrees, 6);
            Assert.Equal(-3, platform.GeometryForward.Info.RollDegrees, 6);
            Assert.Equal(1.5, platform.GeometryForward.Info.HeaveInches, 6);
        }

        [Fact]
        public void ClippedPoseSetsTheLimitFlags()
        {
            var geometry = SetUp().Geometry;
            // The calibration narrows the usable stroke to 0..8 inches around a centre of 4.
            geometry.SetCalibration(8, 4);

            // A 25 degree pitch is past the configured maximum, so the call returns false and
            // pitch is clipped to PitchMaxDegrees. Roll -2 and heave 3 stay within their limits,
            // and every strut is held inside 0..8.
            Assert.False(geometry.InverseKinematic(new GeometryInfo { PitchDegrees = 25, RollDegrees = -2, HeaveInches = 3 }, true, true, false));

            Assert.True(geometry.IsPitchLimited);
            Assert.False(geometry.IsRollLimited);
            Assert.False(geometry.IsHeaveLimited);
            Assert.True(geometry.IsStrutLimited);
            Assert.Equal(geometry.Configuration.PitchMaxDegrees, geometry.Info.PitchDegrees);
            Assert.All(geometry.StrutPosition, s => Assert.InRange(s, 0, 8));

            // The flags follow only the latest call: a 2 degree pitch clears them again.
            Assert.True(geometry.InverseKinematic(new GeometryInfo { PitchDegrees = 2 }, true, true, false));
            Assert.False(geometry.IsPitchLimited || geometry.IsStrutLimited);
        }
    }
}
