/*
 * Options panel for the Forza module holding the listen mode and UDP port: the constructor loads
 * them from the Modules/Forza settings into the public fields and the controls, and Apply copies
 * the controls back into the fields, saves the file and raises SettingsChanged so a listener can
 * reread ListenMode and ListenPort. Load and save failures are swallowed, leaving the fields as
 * they were.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PlatformCommon;

namespace Forza
{
    public delegate void ForzaSettingsChanged();

    /// <summary>
    /// How the game is read (0 = its "Data Out" UDP datagrams, 1 = its process memory) and the UDP
    /// port, kept in Modules/Forza, and the state the telemetry reports (through
    /// StatusPanel.UpdateData).
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class Options : PlatformCommon.Controls.StatusPanel
    {
        private SettingsManager Settings;

        /// <summary>
        /// These starting values match the enum defaults, so they still hold when loading fails.
        /// </summary>
        public int ListenMode = 0;
        public int ListenPort = 5400;

        private Label labelMode;
        private ComboBox comboBoxMode;
        private Label labelPort;
        private NumericUpDown numericUpDownPort;
        private Button buttonApply;

        public enum SettingsForza
        {
            [SettingsAttributes(DefaultValue = 0)]
            ListenMode,
            [SettingsAttributes(DefaultValue = 5400)]
            ListenPort
        }

        public event ForzaSettingsChanged SettingsChanged;

        public Options()
        {
            InitializeComponent();

            try
            {
                Settings = new SettingsManager();
                Settings.GenerateAttributes(typeof(SettingsForza));
                Settings.GenerateDefaultSettings();
                Settings.LoadFromFile("Modules", "Forza");
                Settings.VerifySettings();

                ListenMode = Settings.GetInt(SettingsForza.ListenMode);
                ListenPort = Settings.GetInt(SettingsForza.ListenPort);
                // A stored mode outside 0–1 or a port outside 1–65535 throws here; the catch then
                // keeps the loaded field values while the controls show their designer defaults.
                comboBoxMode.SelectedIndex = ListenMode;
                numericUpDownPort.Value = ListenPort;
            }
            catch (Exception)
            {
            }
        }

        // Apply
        private void buttonApply_Click(object sender, EventArgs e)
        {
            ListenMode = comboBoxMode.SelectedIndex;
            ListenPort = Convert.ToInt32(numericUpDownPort.Value);
            try
            {
                Settings.SetValue(SettingsForza.ListenMode, ListenMode, false);
                Settings.SetValue(SettingsForza.ListenPort, ListenPort, false);
                Settings.SaveToFile("Modules", "Forza");
            }
            catch (Exception)
            {
            }

            // Raised even when saving failed, since the fields already hold the new values.
            SettingsChanged?.Invoke();
        }

        private void InitializeComponent()
        {
            this.labelMode = new Label();
            this.comboBoxMode = new ComboBox();
            this.labelPort = new Label();
            this.numericUpDownPort = new NumericUpDown();
            this.buttonApply = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).BeginInit();
            this.SuspendLayout();
            // 
            // labelMode
            // 
            this.labelMode.AutoSize = true;
            this.labelMode.Location = new Point(3, 0);
            this.labelMode.Name = "labelMode";
            this.labelMode.Text = "Listen Mode";
            // 
            // comboBoxMode
            // 
            this.comboBoxMode.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxMode.Items.AddRange(new object[] { "UDP (Data Out)", "Memory" });
            this.comboBoxMode.Location = new Point(3, 16);
            this.comboBoxMode.Name = "comboBoxMode";
            this.comboBoxMode.Size = new Size(120, 21);
            this.comboBoxMode.TabIndex = 0;
            this.comboBoxMode.SelectedIndex = 0;
            // 
            // labelPort
            // 
            this.labelPort.AutoSize = true;
            this.labelPort.Location = new Point(129, 0);
            this.labelPort.Name = "labelPort";
            this.labelPort.Text = "Listen Port";
            // 
            // numericUpDownPort
            // 
            this.numericUpDownPort.Location = new Point(129, 16);
            this.numericUpDownPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.numericUpDownPort.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownPort.Name = "numericUpDownPort";
            this.numericUpDownPort.Size = new Size(72, 20);
            this.numericUpDownPort.TabIndex = 1;
            this.numericUpDownPort.Value = new decimal(new int[] { 5400, 0, 0, 0 });
            // 
            // buttonApply
            // 
            this.buttonApply.Location = new Point(207, 11);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new Size(72, 26);
            this.buttonApply.TabIndex = 2;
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
            this.Controls.Add(this.labelPort);
            this.Controls.Add(this.comboBoxMode);
            this.Controls.Add(this.labelMode);
            this.Name = "Options";
            this.Size = new Size(374, 152);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
