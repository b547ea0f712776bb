using System;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.Interface;

namespace Platforms.Base.K01.Forms
{
    /// <summary>
    /// The rotation calibration of a tethered platform, opened by pageConnection on connect: the
    /// user turns the seat to its start heading; Calibrate makes that heading the rotation drive's
    /// zero (it takes its present position as home) and marks the rotation calibrated. Either way
    /// the platform leaves the RotationCalibration state for Disabled.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class frmRotationCalibrate : Form
    {
        IPlatform _platform;
        StateManager state;
        ParameterManager parameters;
        BellarexManager bellarex;
        BellarexServoManager servo;

        public frmRotationCalibrate(IPlatform platform)
        {
            _platform = platform;
            state = (StateManager)platform.GetObject("State");
            parameters = (ParameterManager)platform.GetObject("Parameter");
            bellarex = (BellarexManager)platform.GetObject("Bellarex");
            servo = (BellarexServoManager)platform.GetObject("Servo");
            InitializeComponent();
            timerGUI_Tick(null, null);
        }

        private void timerGUI_Tick(object sender, EventArgs e)
        {
            BellarexServoItem rotation = servo.Get("ROTATION");
            labelPosition.Text = rotation == null ? "No rotation drive" : "Rotation: " + rotation.Position.ToString("0.0") + " deg";
        }

        private void buttonCalibrate_Click(object sender, EventArgs e)
        {
            try
            {
                lock (bellarex.LockObject)
                {
                    BellarexDevice dev = bellarex.GetDevice("ROTATION");
                    if (dev != null)
                    {
                        dev.WriteHomingMethod(BellarexHomingMethod.T35);
                        dev.WriteHoming();
                        dev.WriteHomingBegin();
                    }
                    servo.SetAllRotationPosDegreesZero();
                }
                parameters.RotationCalibrated = true;
                ((LogManager)_platform.GetObject("Log")).Add("Rotation Calibrated");
            }
            catch (Exception ex)
            {
                ((LogManager)_platform.GetObject("Log")).Add("Rotation Calibration Failed: " + ex.Message, LogType.Error);
            }
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void frmRotationCalibrate_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (state.IsState(StateType.RotationCalibration))
                state.SetState(StateType.Disable);
        }
    }
}
