/*
 * Loads the listen port from the module's settings when the panel is built, and saves it when
 * Apply is pressed. SettingsChanged is then raised so listeners can pick up the new value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PlatformCommon;

namespace DSPACE
{
    /// <summary>
    /// The port the model's datagrams are received on, kept in Modules/DSPACE, and the connection
    /// state the telemetry reports (through StatusPanel.UpdateData).
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class Options : PlatformCommon.Controls.StatusPanel
    {
        private SettingsManager Settings;

        /// <summary>
        /// Starts at 20000, matching both the enum default and the spinner's initial value, and
        /// keeps it if loading throws.
        /// </summary>
        public int ListenPort = 20000;

        private Label labelListenPort;
        private NumericUpDown numericUpDownPort;
        private Button buttonApply;

        public enum SettingsDSPACE
        {
            [SettingsAttributes(DefaultValue = 20000)]
            ListenPort
        }

        public event DSPACESettingsChanged SettingsChanged;

        public Options()
        {
            InitializeComponent();

            // Attributes supply the defaults, the file then overrides them, and verification runs
            // before the value is read. Any exception is swallowed, leaving the panel usable with
            // its defaults.
            try
            {
                Settings = new SettingsManager();
                Settings.GenerateAttributes(typeof(SettingsDSPACE));
                Settings.GenerateDefaultSettings();
                Settings.LoadFromFile("Modules", "DSPACE");
                Settings.VerifySettings();

                ListenPort = Settings.GetInt(SettingsDSPACE.ListenPort);
                numericUpDownPort.Value = ListenPort;
            }
            catch (Exception)
            {
            }
        }

        // Apply
        private void buttonApply_Click(object sender, EventArgs e)
        {
            // The spinner limits the value to 1 to 65535, so the conversion cannot overflow.
            ListenPort = Convert.ToInt32(numericUpDownPort.Value);
            try
            {
                Settings.SetValue(SettingsDSPACE.ListenPort, ListenPort, false);
                Settings.SaveToFile("Modules", "DSPACE");
            }
            catch (Exception)
            {
            }

            // Raised even when saving failed, so listeners get the new port for this session even
            // if it is not stored.
            SettingsChanged?.Invoke();
        }

        private void InitializeComponent()
        {
            this.labelListenPort = new Label();
            this.numericUpDownPort = new NumericUpDown();
            this.buttonApply = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).BeginInit();
            this.SuspendLayout();
            // 
            // labelListenPort
            // 
            this.labelListenPort.AutoSize = true;
            this.labelListenPort.Location = new Point(3, 0);
            this.labelListenPort.Name = "labelListenPort";
            this.labelListenPort.Text = "Listen Port";
            // 
            // numericUpDownPort
            // 
            this.numericUpDownPort.Location = new Point(3, 16);
            this.numericUpDownPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.numericUpDownPort.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownPort.Name = "numericUpDownPort";
            this.numericUpDownPort.Size = new Size(72, 20);
            this.numericUpDownPort.TabIndex = 0;
            this.numericUpDownPort.Value = new decimal(new int[] { 20000, 0, 0, 0 });
            // 
            // buttonApply
            // 
            this.buttonApply.Location = new Point(81, 11);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new Size(72, 26);
            this.buttonApply.TabIndex = 1;
            this.buttonApply.Text = "Apply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new EventHandler(this.buttonApply_Click);
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new Point(3, 48);
            // 
            // Options
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.numericUpDownPort);
            this.Controls.Add(this.labelListenPort);
            this.Name = "Options";
            this.Size = new Size(374, 152);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
