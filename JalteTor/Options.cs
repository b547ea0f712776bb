/*
 * A Windows Forms control for this module's settings: the recording path and the auto-load and
 * web-server switches, read through SettingsManager in the constructor and saved under
 * "Modules"/"JalteTor" whenever one of them changes. A recording chosen from the saved settings or
 * from the browse dialog is handed to TelemetryPlaybackManager.Load, and its path is kept only if
 * loading succeeds. UpdateJalteTor turns the player's state and position strings into numbers for
 * TelemetryPlaybackManager.Update. Status and data text are kept in fields, and a 100 ms timer
 * copies them to the labels.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using PlatformCommon;

namespace JalteTor
{
    /// <summary>
    /// The recording to play, the web control page and MPC auto-load switches, the players'
    /// status; passes the player's state and position on to TelemetryPlaybackManager and opens
    /// the Converter.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class Options : UserControl
    {
        /// <summary>
        /// Raised only by the web-server switch, after the new value has been saved.
        /// </summary>
        public event JalteTorSettingsChanged SettingsChanged;

        public bool UseWebServer;
        public bool UseAutoLoad;
        public string TelemetryFilePath = string.Empty;

        private SettingsManager Settings;
        /// <summary>
        /// Set while LoadSettings writes the check boxes, so their handlers neither save nor raise
        /// events; a save at that moment would store the still-empty TelemetryFilePath over the
        /// saved path before it is read at the next step.
        /// </summary>
        private bool ignoreChange;
        private string statusText = string.Empty;
        private string dataText = string.Empty;

        public enum SettingsJalteTor
        {
            [SettingsAttributes(DefaultValue = "")]
            TelemetryFilePath,
            [SettingsAttributes(DefaultValue = false)]
            UseWebServer,
            [SettingsAttributes(DefaultValue = false)]
            UseAutoLoad
        }

        private Label labelRecording;
        private TextBox textFile;
        private Button buttonBrowse;
        private CheckBox checkAutoLoad;
        private CheckBox checkWebServer;
        private Button buttonConverter;
        private Label labelStatus;
        private Label labelData;
        private Timer timerUpdate;

        public Options()
        {
            InitializeComponent();
            LoadSettings();
        }

        private void LoadSettings()
        {
            Settings = new SettingsManager();
            Settings.GenerateAttributes(typeof(SettingsJalteTor));
            Settings.GenerateDefaultSettings();
            Settings.LoadFromFile("Modules", "JalteTor");
            Settings.VerifySettings();

            UseWebServer = Settings.GetBool(SettingsJalteTor.UseWebServer);
            UseAutoLoad = Settings.GetBool(SettingsJalteTor.UseAutoLoad);
            ignoreChange = true;
            checkWebServer.Checked = UseWebServer;
            checkAutoLoad.Checked = UseAutoLoad;
            ignoreChange = false;
            string path = Settings.GetString(SettingsJalteTor.TelemetryFilePath);
            // An empty saved path means no recording was chosen, so nothing is loaded.
            if (path != string.Empty)
                SetTelemetryFile(path);
        }

        private void SaveSettings()
        {
            Settings.SetValue(SettingsJalteTor.TelemetryFilePath, TelemetryFilePath, false);
            Settings.SetValue(SettingsJalteTor.UseWebServer, UseWebServer, false);
            Settings.SetValue(SettingsJalteTor.UseAutoLoad, UseAutoLoad, false);
            Settings.SaveToFile("Modules", "JalteTor");
        }

        /// <summary>
        /// Loads the recording for playback and keeps it as the one to load next time.
        /// </summary>
        public void SetTelemetryFile(string path)
        {
            // If Load throws, TelemetryFilePath and the saved setting keep the previous recording,
            // and only the status text shows the error.
            try
            {
                TelemetryPlaybackManager.Load(path);
                TelemetryFilePath = path;
                SaveSettings();
            }
            catch (Exception e)
            {
                UpdateLabel("Cannot load " + Path.GetFileName(path) + ": " + e.Message);
            }
        }

        /// <summary>
        /// The player's state ("0" stopped, "1" playing, "2" paused) and position (ms).
        /// </summary>
        public void UpdateJalteTor(Telemetry.JalteTorData data)
        {
            int state;
            double position;
            int.TryParse(data.state, out state);
            // The invariant culture is tried first ("1234.5"), then the current culture. If both
            // fail, position stays 0, and a state that is not a number is also 0.
            if (!double.TryParse(data.position, NumberStyles.Float, CultureInfo.InvariantCulture, out position))
                double.TryParse(data.position, out position);
            TelemetryPlaybackManager.Update(state, position);
            // For example, a position of 3723004 ms is shown as 01:02:03.004.
            UpdateData("State: " + state + "   Position: " + TimeSpan.FromMilliseconds(position).ToString(@"hh\:mm\:ss\.fff"));
        }

        public void UpdateLabel(string text)
        {
            statusText = text;
        }

        public void UpdateData(string text)
        {
            dataText = text;
        }

        /// <summary>
        /// The players report from the poll thread, up to every poll; the labels show the latest.
        /// </summary>
        private void timerUpdate_Tick(object sender, EventArgs e)
        {
            // Each control is written only when its text differs from the stored value.
            if (textFile.Text != TelemetryFilePath)
                textFile.Text = TelemetryFilePath;
            if (labelStatus.Text != statusText)
                labelStatus.Text = statusText;
            if (labelData.Text != dataText)
                labelData.Text = dataText;
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog f = new OpenFileDialog
            {
                Title = "Select telemetry recording...",
                Filter = "*.fcr (*.fcr)|*.fcr",
                RestoreDirectory = true
            };
            if (f.ShowDialog() == DialogResult.OK)
                SetTelemetryFile(f.FileName);
        }

        private void checkAutoLoad_CheckedChanged(object sender, EventArgs e)
        {
            // Unlike the web-server switch, this one is saved without raising SettingsChanged.
            if (ignoreChange)
                return;
            UseAutoLoad = checkAutoLoad.Checked;
            SaveSettings();
        }

        private void checkWebServer_CheckedChanged(object sender, EventArgs e)
        {
            if (ignoreChange)
                return;
            UseWebServer = checkWebServer.Checked;
            SaveSettings();
            SettingsChanged?.Invoke();
        }

        private void buttonConverter_Click(object sender, EventArgs e)
        {
            // Shown without blocking, with the parent form as its owner.
            new Converter().Show(ParentForm);
        }

        /// <summary>
        /// Creates the controls. The timer is enabled here with a 100 ms interval, so the labels
        /// start updating once the control is constructed.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelRecording = new System.Windows.Forms.Label();
            this.textFile = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.checkAutoLoad = new System.Windows.Forms.CheckBox();
            this.checkWebServer = new System.Windows.Forms.CheckBox();
            this.buttonConverter = new System.Windows.Forms.Button();
            this.labelStatus = new System.Windows.Forms.Label();
            this.labelData = new System.Windows.Forms.Label();
            this.timerUpdate = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // labelRecording
            // 
            this.labelRecording.AutoSize = true;
            this.labelRecording.Location = new System.Drawing.Point(3, 6);
            this.labelRecording.Name = "labelRecording";
            this.labelRecording.TabIndex = 0;
            this.labelRecording.Text = "Telemetry recording:";
            // 
            // textFile
            // 
            this.textFile.Location = new System.Drawing.Point(3, 24);
            this.textFile.Name = "textFile";
            this.textFile.ReadOnly = true;
            this.textFile.Size = new System.Drawing.Size(290, 20);
            this.textFile.TabIndex = 1;
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(299, 22);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(84, 23);
            this.buttonBrowse.TabIndex = 2;
            this.buttonBrowse.Text = "Browse...";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // checkAutoLoad
            // 
            this.checkAutoLoad.AutoSize = true;
            this.checkAutoLoad.Location = new System.Drawing.Point(3, 54);
            this.checkAutoLoad.Name = "checkAutoLoad";
            this.checkAutoLoad.TabIndex = 3;
            this.checkAutoLoad.Text = "MPC: load the video's .fcr automatically";
            this.checkAutoLoad.UseVisualStyleBackColor = true;
            this.checkAutoLoad.CheckedChanged += new System.EventHandler(this.checkAutoLoad_CheckedChanged);
            // 
            // checkWebServer
            // 
            this.checkWebServer.AutoSize = true;
            this.checkWebServer.Location = new System.Drawing.Point(3, 77);
            this.checkWebServer.Name = "checkWebServer";
            this.checkWebServer.TabIndex = 4;
            this.checkWebServer.Text = "Remote control page on port 8080";
            this.checkWebServer.UseVisualStyleBackColor = true;
            this.checkWebServer.CheckedChanged += new System.EventHandler(this.checkWebServer_CheckedChanged);
            // 
            // buttonConverter
            // 
            this.buttonConverter.Location = new System.Drawing.Point(3, 103);
            this.buttonConverter.Name = "buttonConverter";
            this.buttonConverter.Size = new System.Drawing.Size(168, 38);
            this.buttonConverter.TabIndex = 5;
            this.buttonConverter.Text = "CSV to FCR Converter...";
            this.buttonConverter.UseVisualStyleBackColor = true;
            this.buttonConverter.Click += new System.EventHandler(this.buttonConverter_Click);
            // 
            // labelStatus
            // 
            this.labelStatus.AutoSize = true;
            this.labelStatus.Location = new System.Drawing.Point(3, 152);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.TabIndex = 6;
            // 
            // labelData
            // 
            this.labelData.AutoSize = true;
            this.labelData.Location = new System.Drawing.Point(3, 172);
            this.labelData.Name = "labelData";
            this.labelData.TabIndex = 7;
            // 
            // timerUpdate
            // 
            this.timerUpdate.Enabled = true;
            this.timerUpdate.Interval = 100;
            this.timerUpdate.Tick += new System.EventHandler(this.timerUpdate_Tick);
            // 
            // Options
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.labelRecording);
            this.Controls.Add(this.textFile);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.checkAutoLoad);
            this.Controls.Add(this.checkWebServer);
            this.Controls.Add(this.buttonConverter);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.labelData);
            this.Name = "Options";
            this.Size = new System.Drawing.Size(386, 248);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
