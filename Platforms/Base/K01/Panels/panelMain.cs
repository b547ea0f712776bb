/*
 * Shows the platform's state, lock reason, active faults and motion timeout, and turns the buttons
 * into queued actions. The constructor fetches the managers by key before InitializeComponent,
 * seeds the timeout box from the parameter, and calls UpdateValues once so the labels are filled
 * before the first 250 ms timer tick. From then on the designer's timer repaints through the same
 * UpdateValues. Every button goes through Execute, so no action runs inside a click handler.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.Interface;

namespace Platforms.Base.K01.Panels
{
    /// <summary>
    /// The platform's control panel: motion on and off, the state, the active faults (and clearing
    /// them), and the motion timeout.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class panelMain : UserControl
    {
        /// <summary>
        /// Fetched once in the constructor and read on every tick. A cast of an object of another
        /// type throws InvalidCastException, while a missing object stays null.
        /// </summary>
        IPlatform _platform;
        ActionManager actions;
        StateManager state;
        FaultManager fault;
        ParameterManager parameters;

        public panelMain(IPlatform platform)
        {
            _platform = platform;
            actions = (ActionManager)platform.GetObject("Action");
            state = (StateManager)platform.GetObject("State");
            fault = (FaultManager)platform.GetObject("Fault");
            parameters = (ParameterManager)platform.GetObject("Parameter");
            InitializeComponent();

            // Clamped to the box's Maximum of 600 set in the designer, so a parameter of 900
            // minutes shows as 600.0. Only the upper bound is clamped.
            numericTimeout.Value = (decimal)Math.Min((double)numericTimeout.Maximum, parameters.MotionTimeoutMinutes);
            UpdateValues();

            Utilities.FixChildControls(this);
        }

        /// <summary>
        /// Runs an action off the window's thread (clearing faults waits on the drives).
        /// </summary>
        void Execute(string key, string args)
        {
            actions.QueueAction(key, args, (LogManager)_platform.GetObject("Log"));
        }

        private void buttonMotionOn_Click(object sender, EventArgs e)
        {
            Execute("motionon", "");
        }

        private void buttonMotionOff_Click(object sender, EventArgs e)
        {
            Execute("motionoff", "");
        }

        private void buttonClearFaults_Click(object sender, EventArgs e)
        {
            Execute("clearfault", "");
        }

        private void buttonTimeout_Click(object sender, EventArgs e)
        {
            // The value is sent as text in the current culture, e.g. 2.5 becomes "2,5" under a
            // comma-decimal culture, so the action has to parse it the same way.
            Execute("motiontimeoutset", numericTimeout.Value.ToString(System.Globalization.CultureInfo.CurrentCulture));
        }

        private void timerGUI_Tick(object sender, EventArgs e)
        {
            UpdateValues();
        }

        void UpdateValues()
        {
            labelState.Text = state.CurrentState + (_platform.IsConnected ? "" : " (not connected)");
            labelLock.Text = state.IsLocked ? "Locked: " + state.LockReason : "";

            // DisplayName falls back to the fault's Key when it is null.
            string[] faults = fault.Items.Where(i => i.Active).Select(i => i.Attributes.DisplayName ?? i.Key).ToArray();
            // The list is rebuilt only when the names or their order change, so the user's
            // selection is not cleared every 250 ms.
            if (!faults.SequenceEqual(listFaults.Items.Cast<string>()))
            {
                listFaults.Items.Clear();
                listFaults.Items.AddRange(faults);
            }

            // Zero or below means no timeout. For 30 minutes, active and warning, the label reads
            // "30 min, running, ending soon". The warning is shown only while the timeout is
            // active.
            if (parameters.MotionTimeoutMinutes <= 0)
                labelTimeout.Text = "No motion timeout";
            else
                labelTimeout.Text = parameters.MotionTimeoutMinutes + " min" + (parameters.IsMotionTimeoutActive ? ", running" : "") + (parameters.IsMotionTimeoutActive && parameters.IsMotionTimeoutWarning ? ", ending soon" : "");
        }
    }
}
