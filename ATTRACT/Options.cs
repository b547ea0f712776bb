/*
 * Keeps the settings of one module in a file section named by the pair "Modules", "ATTRACT", and
 * shows them as sliders, checkboxes and radio buttons. The constructor loads the stored
 * MembersATTRACT object and pushes it into the controls through LoadSettings. After that, each
 * control event calls SaveSettings, which copies every control back into Members and writes the
 * whole object out again. The mIgnoreSave flag is shared by these two methods so that loading does
 * not trigger saving. The control also keeps a playing flag that the Play and Stop buttons set and
 * IsPlaying reads.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using PlatformCommon;

namespace ATTRACT
{
    [DesignTimeVisible(false)]
    public partial class Options : UserControl
    {
        /// <summary>
        /// Set only while LoadSettings is writing to the controls, so that their change events do
        /// not save partly loaded values.
        /// </summary>
        private bool mIgnoreSave = false;

        /// <summary>
        /// Reports the flag set by the Play and Stop buttons; it is true from construction until
        /// Stop is pressed.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                return this._playing;
            }
        }


        /// <summary>
        /// Invoke runs the update on the control's UI thread and blocks the caller until it is
        /// done, so this can be called from another thread; it replaces the "Frequency" header
        /// text.
        /// </summary>
        public void SetDebugStr(string msg) {
            this.Invoke(new MethodInvoker(() => {
                this.labelFrequency.Text = msg;
            }));
        }

        /// <summary>
        /// Key under which the whole MembersATTRACT object is stored as one settings value.
        /// </summary>
        public enum SettingsATTRACT
        {
            [SettingsAttributes]
            Membersv2,
        }
        public enum ModeATTRACT
        {
            /// <summary>
            /// Stored when no radio button is checked; LoadSettings maps it back to all radio
            /// buttons cleared.
            /// </summary>
            None,
            Wave,
            Sequence,
            Both
        }
        /// <summary>
        /// Field defaults match the designer's initial control values, so Reset restores the same
        /// layout the control starts with. Slider ranges are 500 to 40000 for frequency, -500 to
        /// 500 for phase, and 1 to 500 for magnitude (1 to 1000 for yaw).
        /// </summary>
        public class MembersATTRACT
        {
            public ModeATTRACT Mode = Options.ModeATTRACT.Wave;
            public int RollFrequency = 14000;
            public int PitchFrequency = 12000;
            public int HeaveFrequency = 10000;
            public int YawFrequency = 10000;
            public int PitchPhase = 250;
            public int RollPhase = 0;
            public int HeavePhase = 0;
            public int YawPhase = 0;
            public int RollMagnitude = 150;
            public int PitchMagnitude = 150;
            public int HeaveMagnitude = 200;
            public int YawMagnitude = 500;
            public bool Pitch = true;
            public bool Roll = true;
            public bool Heave = true;
            public bool Yaw = true;
            public bool Continuous = true;
        }

        private bool _playing = true;

        public MembersATTRACT Members = new MembersATTRACT(); 
        public SettingsManager Settings = new SettingsManager();


        /// <summary>
        /// Order matters here: the key enum and the extra types are registered before LoadFromFile,
        /// so the stored MembersATTRACT and its ModeATTRACT field can be read back.
        /// </summary>
        public Options()
        {
            InitializeComponent();
            Settings = new SettingsManager();
            Settings.GenerateAttributes(typeof(SettingsATTRACT));
            Settings.GenerateDefaultSettings();
            Settings.AddExtraType(typeof(MembersATTRACT));
            Settings.AddExtraType(typeof(ModeATTRACT));
            Settings.LoadFromFile("Modules", "ATTRACT");
            Settings.VerifySettings();

            Members = (MembersATTRACT)Settings.GetValue(SettingsATTRACT.Membersv2);
            // Falls back to defaults when nothing usable is stored under Membersv2.
            if (Members == null) Members = new MembersATTRACT();
            LoadSettings();

        }

        /// <summary>
        /// Rebuilds Members from every control on each call, not just the one that changed, then
        /// writes the file. Mode follows the first checked radio button in the order Wave,
        /// Sequence, Both.
        /// </summary>
        private void SaveSettings()
        {
            if (mIgnoreSave) return;
            if (this.radioWave.Checked)
            {
                Members.Mode = ModeATTRACT.Wave;
            }
            else if (this.radioSequence.Checked)
            {
                Members.Mode = ModeATTRACT.Sequence;
            }
            else if (this.radioBoth.Checked)
            {
                Members.Mode = ModeATTRACT.Both;
            }
            else
            {
                Members.Mode = ModeATTRACT.None;
            }

            Members.PitchFrequency = trackFreqPitch.Value;
            Members.RollFrequency = trackFreqRoll.Value;
            Members.HeaveFrequency = trackFreqHeave.Value;
            Members.YawFrequency = trackFreqYaw.Value;
            Members.PitchMagnitude = trackMagPitch.Value;
            Members.RollMagnitude = trackMagRoll.Value;
            Members.HeaveMagnitude = trackMagHeave.Value;
            Members.YawMagnitude = trackMagYaw.Value;
            Members.RollPhase = trackPhaseRoll.Value;
            Members.PitchPhase = trackPhasePitch.Value;
            Members.HeavePhase = trackPhaseHeave.Value;
            Members.YawPhase = trackPhaseYaw.Value;
            Members.Pitch = checkPitch.Checked;
            Members.Roll = checkRoll.Checked;
            Members.Heave = checkHeave.Checked;
            Members.Yaw = checkYaw.Checked;
            Members.Continuous = checkContinuous.Checked;
            Settings.SetValue(SettingsATTRACT.Membersv2, Members,false);
            Settings.SaveToFile("Modules", "ATTRACT");
        }

        /// <summary>
        /// Copies Members into the controls while mIgnoreSave is set.
        /// </summary>
        private void LoadSettings()
        {
            // Setting Checked raises CheckedChanged; without this flag the first change would save
            // a mix of new and old control values over the stored settings.
            mIgnoreSave = true;
            if (Members.Mode.Equals(ModeATTRACT.Wave))
            {
                radioWave.Checked = true;
            }
            else if (Members.Mode.Equals(ModeATTRACT.Sequence))
            {
                radioSequence.Checked = true;
            }
            else if (Members.Mode.Equals(ModeATTRACT.Both))
            {
                // radioBoth is hidden, so Both can only come from stored settings or from code.
                radioBoth.Checked = true;
            }
            else
            {
                // With every radio button cleared, the next SaveSettings records Mode as None.
                this.radioWave.Checked = false;
                this.radioSequence.Checked = false;
                this.radioBoth.Checked = false;
            }

            // TrackBar.Value throws when given a value outside Minimum..Maximum. For example, a
            // stored YawMagnitude of 1200 exceeds the maximum of 1000; the exception is swallowed,
            // and the yaw magnitude control and every control after it keep their previous values.
            try
            {
                trackFreqPitch.Value = Members.PitchFrequency;
                trackFreqRoll.Value = Members.RollFrequency;               
                trackFreqHeave.Value = Members.HeaveFrequency;
                trackFreqYaw.Value = Members.YawFrequency;
                trackMagPitch.Value = Members.PitchMagnitude;
                trackMagRoll.Value = Members.RollMagnitude;
                trackMagHeave.Value = Members.HeaveMagnitude;
                trackMagYaw.Value = Members.YawMagnitude;
                trackPhasePitch.Value = Members.PitchPhase;
                trackPhaseRoll.Value = Members.RollPhase;
                trackPhaseHeave.Value = Members.HeavePhase;
                trackPhaseYaw.Value = Members.YawPhase;
                checkPitch.Checked = Members.Pitch;
                checkRoll.Checked = Members.Roll;
                checkHeave.Checked = Members.Heave;
                checkYaw.Checked = Members.Yaw;
                checkContinuous.Checked = Members.Continuous;
                
            }
            catch (Exception)
            {
                //nothing
            }
            // Reached even after a swallowed exception, so saving resumes.
            mIgnoreSave = false;
        }

        private void buttonPlay_Click(object sender, EventArgs e)
        {
            this._playing = true;
        }

        private void buttonStop_Click(object sender, EventArgs e)
        {
            this._playing = false;
        }

        private void Options_Load(object sender, EventArgs e)
        {

        }

        private void checkYaw_CheckedChanged(object sender, EventArgs e)
        {
            SaveSettings();
        }

        /// <summary>
        /// Scroll fires for mouse or keyboard moves only, not when LoadSettings sets Value, so the
        /// sliders save only on user input.
        /// </summary>
        private void trackFreqPitch_Scroll(object sender, EventArgs e)
        {
            SaveSettings();
        }

        private void trackFreqRoll_Scroll(object sender, EventArgs e)
        {
            SaveSettings();
        }

        private void trackMagRoll_Scroll(object sender, EventArgs e)
        {
            SaveSettings();
        }

        private void trackMagHeave_Scroll(object sender, EventArgs e)
        {
            SaveSettings();
        }

        private void trackFreqYaw_Scroll(object sender, EventArgs e)
        {
            SaveSettings();
        }

        private void trackMagYaw_Scroll(object sender, EventArgs e)
        {
            SaveSettings();
        }

        private void trackMagPitch_Scroll(object sender, EventArgs e)
        {
            SaveSettings();
        }

        private void trackFreqHeave_Scroll(object sender, EventArgs e)
        {
            SaveSettings();
        }

        private void radioWave_CheckedChanged(object sender, EventArgs e)
        {
            SaveSettings();
        }

        private void radioSequence_CheckedChanged(object sender, EventArgs e)
        {
            SaveSettings();
        }

        private void radioBoth_CheckedChanged(object sender, EventArgs e)
        {
            SaveSettings();
        }

        /// <summary>
        /// LoadSettings suppresses saving while it resets the controls, so the explicit
        /// SaveSettings afterwards writes the defaults to the file once.
        /// </summary>
        private void buttonReset_Click(object sender, EventArgs e)
        {
            Members = new MembersATTRACT();
            LoadSettings();
            SaveSettings();
        }

        private void checkPitch_CheckedChanged(object sender, EventArgs e) {
            SaveSettings();
        }

        private void checkRoll_CheckedChanged(object sender, EventArgs e) {
            SaveSettings();
        }

        private void checkHeave_CheckedChanged(object sender, EventArgs e) {
            SaveSettings();
        }

        private void checkContinuous_CheckedChanged(object sender, EventArgs e) {
            SaveSettings();
        }

        private void trackPhasePitch_Scroll(object sender, EventArgs e) {
            SaveSettings();
        }

        private void trackPhaseRoll_Scroll(object sender, EventArgs e) {
            SaveSettings();
        }

        private void trackPhaseHeave_Scroll(object sender, EventArgs e) {
            SaveSettings();
        }

        private void trackPhaseYaw_Scroll(object sender, EventArgs e) {
            SaveSettings();
        }
    }
}
