using Platforms.Base.K01;

namespace Platforms.Base.X01
{
    /// <summary>
    /// The Series 5 platforms: the K01 platform on the same managers and drives, with limit
    /// switches on the struts. The linear servos are built from Configuration.ServoLinearBase, so
    /// what a variant sets there reaches them; a model with a fixed calibration range has struts
    /// of that stroke.
    /// </summary>
    public abstract class PlatformX01 : PlatformK01
    {
        public override void SetupConfiguration()
        {
            base.SetupConfiguration();

            Configuration.HasLimits = true;
        }

        /// <summary>
        /// The limit switches sit one home offset inside either end of the stroke; the servos'
        /// targets stay between them.
        /// </summary>
        public override void SetupServosBase()
        {
            base.SetupServosBase();

            var linear = Configuration.ServoLinearBase = ServoConfigurationLinearBase;
            if (Configuration.HasFixedCalibration)
            {
                linear.InchesMax = Configuration.StrutCalibrationInchesDefault;
                linear.InchesCenter = linear.InchesMax / 2;
            }
            double offset = linear.OffsetHome / linear.CountsPerInch;
            linear.HasForwardLimit = linear.HasReverseLimit = Configuration.HasLimits;
            linear.InchesForwardLimit = Configuration.HasLimits ? linear.InchesMax - offset : 0;
            linear.InchesReverseLimit = Configuration.HasLimits ? linear.InchesMin + offset : 0;
        }

        /// <summary>
        /// Reports the struts' stroke and limit switches as the variant left them.
        /// </summary>
        public override void SetupServos()
        {
            base.SetupServos();

            var linear = Configuration.ServoLinearBase;
            Log.Add("Struts: " + linear.InchesMin + " to " + linear.InchesMax + " Inches, " + (linear.HasForwardLimit || linear.HasReverseLimit ? "Limit Switches at " + linear.InchesReverseLimit + " and " + linear.InchesForwardLimit + " Inches" : "No Limits"));
        }
    }
}
