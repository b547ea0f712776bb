using System;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.Interface;

namespace Platforms.Base.K01.Pages
{
    /// <summary>
    /// The service actions (calibrate, settle, force park, free rotate, reboot the drives, the fan
    /// relay) and the calibration values they work with.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class pageService : UserControl
    {
        IPlatform _platform;
        ActionManager actions;
        ConfigurationManager configuration;
        ParameterManager parameters;

        public pageService(IPlatform platform)
        {
            _platform = platform;
            actions = (ActionManager)platform.GetObject("Action");
            configuration = (ConfigurationManager)platform.GetObject("Configuration");
            parameters = (ParameterManager)platform.GetObject("Parameter");
            InitializeComponent();

            // A button whose action the platform does not offer (free rotate without a rotation
            // drive, the fan relay without one) is left disabled.
            foreach (Button button in new[] { buttonCalibrate, buttonSettle, buttonForcePark, buttonFreeRotate, buttonRebootAll, buttonFanRelay })
                button.Enabled = actions.Get((string)button.Tag) != null;
            buttonFanRelay.Enabled &= configuration.HasFanRelay;
            UpdateValues();

            Utilities.FixChildControls(this);
        }

        /// <summary>
        /// Runs the button's action off the window's thread (some wait on the drives).
        /// </summary>
        private void buttonAction_Click(object sender, EventArgs e)
        {
            actions.QueueAction((string)((Button)sender).Tag, "", (LogManager)_platform.GetObject("Log"));
        }

        private void timerGUI_Tick(object sender, EventArgs e)
        {
            if (Visible)
                UpdateValues();
        }

        void UpdateValues()
        {
            labelState.Text = "State: " + _platform.GetObject("StateString") + (_platform.IsConnected ? "" : " (not connected)");
            labelFanRelay.Text = "Fan Relay: " + (parameters.Relay1Real ? "On" : "Off");
            labelCalibration.Text =
                "Strut Calibration: " + configuration.StrutCalibrationInches.ToString("0.00") + " in" + (configuration.StrutCalibrationForced ? " (forced)" : "") + Environment.NewLine +
                "Strut Center: " + configuration.StrutCenterInches.ToString("0.00") + " in" + Environment.NewLine +
                "Calibration Default / Max: " + configuration.StrutCalibrationInchesDefault.ToString("0.00") + " / " + configuration.StrutCalibrationInchesMax.ToString("0.00") + " in" + Environment.NewLine +
                "Rotation Calibrated: " + (configuration.HasTether ? (parameters.RotationCalibrated ? "Yes" : "No") : "No tether");
        }
    }
}
