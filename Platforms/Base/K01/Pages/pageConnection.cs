/*
 * Connection page for the platform: the constructor fetches the state, settings, configuration and
 * parameter managers from the platform by name, the buttons start a network connect or disconnect,
 * and ConnectComplete handles the result on the UI thread. After a connect with a tether, no
 * rotation calibration and the auto-calibration setting on, it opens a calibration form. A timer
 * repaints the status image, and the three check boxes mirror boolean settings, read on Load and
 * written back on each change.
 */
using PlatformCommon;
using PlatformCommon.Interface;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Platforms.Base.K01.Pages
{
    [DesignTimeVisible(false)]
    public partial class pageConnection : UserControl
    {
        IPlatform _platform;
        StateManager state;
        SettingsManager settings;
        ParameterManager parameters;
        ConfigurationManager configuration;
        /// <summary>
        /// Holds the last calibration form shown; each qualifying connect replaces it with a new
        /// one.
        /// </summary>
        Platforms.Base.K01.Forms.frmRotationCalibrate frm;

        public pageConnection(IPlatform platform)
        {
            _platform = platform;
            state = (StateManager)platform.GetObject("State");
            settings = (SettingsManager)platform.GetObject("Settings");
            configuration = (ConfigurationManager)platform.GetObject("Configuration");
            parameters = (ParameterManager)platform.GetObject("Parameter");
            InitializeComponent();

            Utilities.FixChildControls(this);
        }

        private void buttonConnect_Click(object sender, EventArgs e)
        {
            Connect();
        }

        private void Connect()
        {
            NetworkManager net = (NetworkManager)_platform.GetObject("Network");
            net.ClearConnectComplete();
            // ConnectComplete is hooked up again on every connect, right after the earlier
            // handlers are cleared.
            net.ConnectComplete += ConnectComplete;
            net.Connect();
        }

        public void ConnectComplete(ConnectResult result)
        {
            // The result can arrive off the UI thread, and the handlers below show dialogs and
            // forms, so the work is marshalled with Invoke, which blocks the caller until it
            // finishes.
            this.Invoke((MethodInvoker)delegate ()
            {
                switch (result)
                {
                    case ConnectResult.Connected:
                        // All three checks must pass: a tethered, uncalibrated platform with
                        // AutoRotationCalibration true opens the form, while false for any one of
                        // them leaves the connection without it.
                        if (configuration.HasTether)
                        {
                            if (!parameters.RotationCalibrated)
                            {
                                if (settings.GetBool(SettingsK01.AutoRotationCalibration))
                                {
                                    state.SetState(StateType.RotationCalibration);
                                    frm = new Platforms.Base.K01.Forms.frmRotationCalibrate(_platform);
                                    if (frm != null)
                                    {
                                        frm.Show(this);
                                    }
                                }
                            }
                        }
                        break;
                    case ConnectResult.InstanceDetected:
                        // When the dialog returns Cancel, instance use is switched off and Connect
                        // runs again; any other result ends handling here.
                        if (PlatformCommon.Controls.BetterDialog.ShowDialog(this.ParentForm, "Connect", "Instance Detected", "Another instance of " + Application.ProductName + " is already connected to this platform.", "OK", "Ignore", ResourceCommon.StatusAnnotations_Information_32xLG_color) == DialogResult.Cancel)
                        {
                            // Local copy shadows the field and is fetched again, so the null check
                            // guards only this lookup.
                            ConfigurationManager configuration = (ConfigurationManager)_platform.GetObject("Configuration");
                            if (configuration != null)
                            {
                                configuration.UseInstance = false;
                            }
                            Connect();
                        }
                        break;
                }
            });
        }

        /// <summary>
        /// Public entry that repeats the steps of Connect for callers outside the page.
        /// </summary>
        public void ConnectAfterDisconnect()
        {
            NetworkManager net = (NetworkManager)_platform.GetObject("Network");
            net.ClearConnectComplete();
            net.ConnectComplete += ConnectComplete;
            net.Connect();
        }

        private void buttonDisconnect_Click(object sender, EventArgs e)
        {
            NetworkManager net = (NetworkManager)_platform.GetObject("Network");
            // Only the disconnect handlers are cleared and none is added, so this page gets no
            // notice when the disconnect ends.
            net.ClearDisconnectComplete();
            net.Disconnect();
        }
        public static void Fill()
        {
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void pageConnection_Load(object sender, EventArgs e)
        {
            checkAutoConnect.Checked = settings.GetBool(SettingsK01.AutoConnect);
            checkAutoReconnect.Checked = settings.GetBool(SettingsK01.AutoReconnect);
            checkAutoRotationCalibration.Checked = settings.GetBool(SettingsK01.AutoRotationCalibration);
            // The check box is shown only with a tether, the same condition ConnectComplete tests
            // before calibrating.
            checkAutoRotationCalibration.Visible = configuration.HasTether;
        }

        private void timerGUI_Tick(object sender, EventArgs e)
        {
            // The timer runs from construction, so hidden pages skip the status redraw on each
            // tick.
            if (!Visible)
            {
                return;
            }
            if (_platform.IsConnected)
            {
                pictureStatus.Image = ResourceCommon.StatusAnnotations_Complete_and_ok_32xLG_color;
            }
            else
            {
                pictureStatus.Image = ResourceCommon.StatusAnnotations_Blocked_32xLG_color;
            }
        }

        /// <summary>
        /// Setting Checked in pageConnection_Load also raises these handlers, which write the
        /// just-read values back unchanged.
        /// </summary>
        private void checkAutoConnect_CheckedChanged(object sender, EventArgs e)
        {
            settings.SetValue(SettingsK01.AutoConnect, checkAutoConnect.Checked);
        }

        private void checkAutoReconnect_CheckedChanged(object sender, EventArgs e)
        {
            settings.SetValue(SettingsK01.AutoReconnect, checkAutoReconnect.Checked);
        }

        private void checkAutoRotationCalibration_CheckedChanged(object sender, EventArgs e)
        {
            settings.SetValue(SettingsK01.AutoRotationCalibration, checkAutoRotationCalibration.Checked);
        }
    }
}
