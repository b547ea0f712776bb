using System;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using PlatformCommon;
using PlatformCommon.Controls;

namespace Obdato
{
    [System.ComponentModel.DesignTimeVisible(false)]
    public class Options : UserControl
    {
        /// <summary>
        /// Counts config files written during one Auto Configure run.
        /// </summary>
        private int modifyCount;
        /// <summary>
        /// Counts files, folders or configs that threw or matched no known layout during one Auto
        /// Configure run.
        /// </summary>
        private int failedCount;
        /// <summary>
        /// Stays null if the SettingsManager constructor in LoadSettings throws; SaveSettings then
        /// fails inside its try and shows the failure dialog.
        /// </summary>
        private SettingsManager Settings;

        /// <summary>
        /// Same as the ListenPort default in SettingsObdato. It is used until LoadSettings
        /// succeeds.
        /// </summary>
        public int ListenPort = 11050;
        /// <summary>
        /// Each add or remove replaces this array with a new one, and listBoxUDP is rebuilt from
        /// it.
        /// </summary>
        public string[] ForwardAddresses = new string[0];

        private bool _ignoreChange;

        private System.ComponentModel.IContainer components = null;
        private CheckBox checkPatch;
        private Button buttonAutoConfigure;
        private Button buttonAdd;
        private NumericUpDown numericUpDownPort;
        private Label labelListenPort;
        private Button buttonRemove;
        private Label labelForwarding;
        private ListBox listBoxUDP;
        private Button buttonApply;

        /// <summary>
        /// Keys for the settings file; their defaults come from the attributes.
        /// </summary>
        public enum SettingsObdato
        {
            [SettingsAttributes(DefaultValue = 11050)]
            ListenPort,
            [SettingsAttributes(DefaultValue = new string[] { })]
            ForwardAddresses
        }

        public Options()
        {
            InitializeComponent();

            // Must follow InitializeComponent, because loading fills listBoxUDP and
            // numericUpDownPort.
            LoadSettings();
        }

        private void LoadSettings()
        {
            try
            {
                Settings = new SettingsManager();
                // string[] is registered before the attributes are generated from the enum, whose
                // ForwardAddresses default is a string array.
                Settings.AddExtraType(typeof(string[]));
                Settings.GenerateAttributes(typeof(SettingsObdato));
                Settings.GenerateDefaultSettings();
                Settings.LoadFromFile("Modules", "Obdato");
                Settings.VerifySettings();

                ListenPort = Settings.GetInt(SettingsObdato.ListenPort);
                // If the stored value is not a string[], the cast throws and the catch leaves the
                // array empty and the spinner at 20777.
                ForwardAddresses = (string[])Settings.GetValue(SettingsObdato.ForwardAddresses);
                RefreshListBox();

                // This replaces the designer's 20777. If loading fails before this line, or the
                // stored port is outside the spinner's 1..65535 range so that setting Value
                // throws, the box shows 20777.
                numericUpDownPort.Value = ListenPort;
            }
            catch (Exception ex)
            {
            }
        }

        private void SaveSettings()
        {
            try
            {
                Settings.SetValue(SettingsObdato.ListenPort, ListenPort, false);
                Settings.SetValue(SettingsObdato.ForwardAddresses, ForwardAddresses, false);

                // Both values are set before the single save, so one write stores both.
                Settings.SaveToFile("Modules", "Obdato");
            }
            catch (Exception ex)
            {
                // The fields keep their new values even when the save fails.
                BetterDialog.ShowDialog(ParentForm, "Failed", ex.Message, "", "", "OK", ResourceCommon.Security_Shields_Critical_32xLG_color);
            }
        }

        private void RefreshListBox()
        {
            listBoxUDP.Items.Clear();
            // Entries are shown in array order, and a duplicate address appears twice.
            listBoxUDP.Items.AddRange(ForwardAddresses);
        }

        /// <summary>
        /// Only files in subfolders, at any depth, are patched; files directly in pathStart are not
        /// scanned. If GetDirectories throws here, the exception goes to the caller's catch.
        /// </summary>
        private void UpdateAllXML(string pathStart)
        {
            foreach (string path in Directory.GetDirectories(pathStart))
            {
                try
                {
                    foreach (string file in Directory.GetFiles(path, "hardware_settings_config*.xml"))
                    {
                        try
                        {
                            // Reset Read-Only Flag
                            File.SetAttributes(file, FileAttributes.Normal);
                            UpdateXML(file);
                        }
                        catch (Exception)
                        {
                            failedCount++;
                        }
                    }

                    // Each subfolder is searched for files first and then searched recursively for
                    // deeper subfolders.
                    UpdateAllXML(path);
                }
                catch (Exception)
                {
                    // An unreadable folder counts as a failure and the scan goes on with the next.
                    failedCount++;
                }
            }
        }

        private void UpdateXML(string path)
        {
            bool game2022 = path.Contains("F1 22");
            bool game2021 = path.Contains("F1 2021");
            bool game2020 = path.Contains("F1 2020");
            bool game2019 = path.Contains("F1 2019");
            bool game2018 = path.Contains("F1 2018");

            // Load sits outside the layout attempts below, so an unreadable or malformed file
            // throws out to UpdateAllXML, which counts it as failed.
            XDocument doc = XDocument.Load(path);

            // Setup new UDPMotionPlatform
            try
            {
                // Four layouts are tried in order: motion/udp, udp under the root,
                // motion_platform/udp, and motion under the root. A missing Element returns null,
                // and the NullReferenceException that follows sends control to the next layout.
                IEnumerable<XElement> elements = doc.Element("hardware_settings_config").Element("motion").Elements("udp");

                if (elements != null && elements.Count() > 0)
                {
                    // Each First() takes that attribute from the first matched element that has
                    // it. A missing attribute makes First throw, and control moves to the next
                    // layout with any earlier edits still in the document.
                    elements.Attributes("ip").First().Value = "127.0.0.1";
                    elements.Attributes("port").First().Value = ListenPort.ToString();
                    elements.Attributes("enabled").First().Value = "true";
                    elements.Attributes("broadcast").First().Value = "false";
                    elements.Attributes("sendRate").First().Value = "60";
                    elements.Attributes("format").First().Value = game2022 ? "2022" : game2021 ? "2021" : game2020 ? "2020" : game2019 ? "2019" : game2018 ? "2018" : "legacy";

                    doc.Save(path);
                    modifyCount++;
                    return;
                }
            }
            catch (Exception ex)
            {
            }

            try
            {
                // This layout has no broadcast, sendRate or format attributes; it uses extradata
                // and delay instead.
                IEnumerable<XElement> elements = doc.Element("hardware_settings_config").Elements("udp");

                if (elements != null && elements.Count() > 0)
                {
                    elements.Attributes("ip").First().Value = "127.0.0.1";
                    elements.Attributes("port").First().Value = ListenPort.ToString();
                    elements.Attributes("enabled").First().Value = "true";
                    elements.Attributes("extradata").First().Value = "1";
                    elements.Attributes("delay").First().Value = "1";

                    doc.Save(path);
                    modifyCount++;
                    return;
                }
            }
            catch (Exception ex)
            {
            }

            try
            {
                // Same attributes as the previous layout, under a motion_platform element.
                IEnumerable<XElement> elements = doc.Element("hardware_settings_config").Element("motion_platform").Elements("udp");

                if (elements != null && elements.Count() > 0)
                {
                    elements.Attributes("ip").First().Value = "127.0.0.1";
                    elements.Attributes("port").First().Value = ListenPort.ToString();
                    elements.Attributes("enabled").First().Value = "true";
                    elements.Attributes("extradata").First().Value = "1";
                    elements.Attributes("delay").First().Value = "1";

                    doc.Save(path);
                    modifyCount++;
                    return;
                }
            } catch (Exception ex)
            {
            }

            try
            {
                // Here the motion element itself carries the attributes.
                IEnumerable<XElement> elements = doc.Element("hardware_settings_config").Elements("motion");

                if (elements != null && elements.Count() > 0)
                {
                    elements.Attributes("ip").First().Value = "127.0.0.1";
                    elements.Attributes("port").First().Value = ListenPort.ToString();
                    elements.Attributes("enabled").First().Value = "true";
                    elements.Attributes("extradata").First().Value = "1";
                    elements.Attributes("delay").First().Value = "1";

                    doc.Save(path);
                    modifyCount++;
                    return;
                }
            }
            catch (Exception ex)
            {
            }

            // Reached only when no layout was both matched and saved, so each such file counts as
            // one failure.
            failedCount++;
        }

        // WRC (2023)
        private void UpdateWRC2023()
        {
            // Personal is the user's Documents folder, so the file read is Documents\My
            // Games\WRC\telemetry\config.json.
            string myGamesPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            myGamesPath = Path.Combine(myGamesPath, "My Games");
            // Assume install is in default location
            string jsonConfigPath = Path.Combine(myGamesPath, @"WRC\telemetry\config.json");

            try
            {
                // A missing file also ends up in the catch, so without this config the failure
                // count is at least one.
                string jsonText = File.ReadAllText(jsonConfigPath);
                dynamic json = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonText);

                // Only the first packet entry is checked. If its structure is not "wrc", nothing
                // is written and nothing is counted.
                if (json["udp"]["packets"][0]["structure"] == "wrc")
                {
                    json["udp"]["packets"][0]["ip"] = "127.0.0.1";
                    json["udp"]["packets"][0]["port"] = ListenPort.ToString();
                    json["udp"]["packets"][0]["frequencyHz"] = -1; // Same as game
                    json["udp"]["packets"][0]["bEnabled"] = true;

                    // The whole file is replaced with the re-serialized, indented JSON.
                    string output = Newtonsoft.Json.JsonConvert.SerializeObject(json, Newtonsoft.Json.Formatting.Indented);
                    File.WriteAllText(jsonConfigPath, output);
                    modifyCount++;
                }
            }
            catch (Exception ex)
            {
                failedCount++;
            }
        }

        // Auto Configure XML
        private void buttonAutoConfigure_Click(object sender, EventArgs e)
        {
            // Counters are reset on each run so the dialog reports only this run.
            modifyCount = 0;
            failedCount = 0;

            string myGamesPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            myGamesPath = Path.Combine(myGamesPath, "My Games");

            try
            {
                // Only a failure to list My Games itself reaches this catch; deeper failures are
                // counted inside UpdateAllXML.
                UpdateAllXML(myGamesPath);
            }
            catch (Exception ex)
            {
                // An unreadable or missing My Games folder ends the XML scan and counts as a failure.
                failedCount++;
            }

            // Try 2023
            UpdateWRC2023();

            // For example, 3 written and 1 failed gives "3 file(s) update success\n1 file(s)
            // update fail\n". The "No files found" text shows only when both counts are zero.
            if (modifyCount > 0 || failedCount > 0)
                BetterDialog.ShowDialog(ParentForm, "XML Auto Configure", (modifyCount > 0 ? modifyCount.ToString() + " file(s) update success\n" : "") + (failedCount > 0 ? failedCount.ToString() + " file(s) update fail\n" : ""), "", "", "OK", ResourceCommon.StatusAnnotations_Information_32xLG_color);
            else
                BetterDialog.ShowDialog(ParentForm, "XML Auto Configure", "No files found. Run game at least once.", "", "", "OK", ResourceCommon.StatusAnnotations_Alert_32xLG_color);
        }

        // UDP Button
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            AddressInput addressInput = new AddressInput();
            // The dialog is modal, with this control's parent as owner.
            addressInput.ShowDialog(this.Parent);

            if (addressInput.DialogResult == DialogResult.OK)
            {
                List<string> temp = ForwardAddresses.ToList();
                // The address is added as entered, with no check for duplicates or empty text.
                temp.Add(addressInput.Address);

                ForwardAddresses = temp.ToArray();

                RefreshListBox();
                SaveSettings();

                // SaveSettings catches its own errors, so this event fires even when the save
                // failed.
                SettingsChanged?.Invoke();
            }
            // Disposed only after Address has been read.
            addressInput.Dispose();
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            if (listBoxUDP.SelectedItem != null)
            {
                List<string> temp = ForwardAddresses.ToList();
                // List.Remove deletes only the first equal string, so each click removes one copy
                // of a duplicate.
                temp.Remove(listBoxUDP.SelectedItem.ToString());

                ForwardAddresses = temp.ToArray();

                RefreshListBox();
                SaveSettings();

                SettingsChanged?.Invoke();
            }
        }

        /// <summary>
        /// Raised with no arguments after Add, Remove and Apply.
        /// </summary>
        public event ObdatoSettingsChanged SettingsChanged;

        private void numericUpDownPort_ValueChanged(object sender, EventArgs e)
        {

        }

        // Apply
        private void buttonApply_Click(object sender, EventArgs e)
        {
            // The spinner range of 1 to 65535 keeps the conversion within int. Spinner edits
            // change nothing until Apply.
            ListenPort = Convert.ToInt32(numericUpDownPort.Value);
            SaveSettings();

            SettingsChanged?.Invoke();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: checkPatch is hidden, and the spinner is limited to 1 to 65535 with an
        /// initial value of 20777. BeginInit and EndInit wrap the spinner so that Minimum, Maximum
        /// and Value are applied together.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkPatch = new CheckBox();
            this.buttonAutoConfigure = new Button();
            this.buttonAdd = new Button();
            this.numericUpDownPort = new NumericUpDown();
            this.labelListenPort = new Label();
            this.buttonRemove = new Button();
            this.labelForwarding = new Label();
            this.listBoxUDP = new ListBox();
            this.buttonApply = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).BeginInit();
            this.SuspendLayout();
            // 
            // checkPatch
            // 
            this.checkPatch.AutoSize = true;
            this.checkPatch.Location = new Point(6, 116);
            this.checkPatch.Name = "checkPatch";
            this.checkPatch.Size = new Size(119, 17);
            this.checkPatch.TabIndex = 0;
            this.checkPatch.Text = "Use Network Patch";
            this.checkPatch.UseVisualStyleBackColor = true;
            this.checkPatch.Visible = false;
            // 
            // buttonAutoConfigure
            // 
            this.buttonAutoConfigure.Location = new Point(3, 3);
            this.buttonAutoConfigure.Name = "buttonAutoConfigure";
            this.buttonAutoConfigure.Size = new Size(168, 38);
            this.buttonAutoConfigure.TabIndex = 1;
            this.buttonAutoConfigure.Text = "Auto Configure...";
            this.buttonAutoConfigure.UseVisualStyleBackColor = true;
            this.buttonAutoConfigure.Click += new EventHandler(this.buttonAutoConfigure_Click);
            // 
            // buttonAdd
            // 
            this.buttonAdd.Location = new Point(185, 117);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new Size(72, 26);
            this.buttonAdd.TabIndex = 4;
            this.buttonAdd.Text = "Add";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new EventHandler(this.buttonAdd_Click);
            // 
            // numericUpDownPort
            // 
            this.numericUpDownPort.Location = new Point(185, 16);
            this.numericUpDownPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.numericUpDownPort.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownPort.Name = "numericUpDownPort";
            this.numericUpDownPort.Size = new Size(72, 20);
            this.numericUpDownPort.TabIndex = 5;
            this.numericUpDownPort.Value = new decimal(new int[] { 20777, 0, 0, 0 });
            this.numericUpDownPort.ValueChanged += new EventHandler(this.numericUpDownPort_ValueChanged);
            // 
            // labelListenPort
            // 
            this.labelListenPort.AutoSize = true;
            this.labelListenPort.Location = new Point(185, 0);
            this.labelListenPort.Name = "labelListenPort";
            this.labelListenPort.Size = new Size(57, 13);
            this.labelListenPort.TabIndex = 6;
            this.labelListenPort.Text = "Listen Port";
            // 
            // buttonRemove
            // 
            this.buttonRemove.Location = new Point(263, 117);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new Size(72, 26);
            this.buttonRemove.TabIndex = 7;
            this.buttonRemove.Text = "Remove";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new EventHandler(this.buttonRemove_Click);
            // 
            // labelForwarding
            // 
            this.labelForwarding.AutoSize = true;
            this.labelForwarding.Location = new Point(185, 39);
            this.labelForwarding.Name = "labelForwarding";
            this.labelForwarding.Size = new Size(85, 13);
            this.labelForwarding.TabIndex = 8;
            this.labelForwarding.Text = "UDP Forwarding";
            // 
            // listBoxUDP
            // 
            this.listBoxUDP.FormattingEnabled = true;
            this.listBoxUDP.Location = new Point(185, 55);
            this.listBoxUDP.Name = "listBoxUDP";
            this.listBoxUDP.Size = new Size(150, 56);
            this.listBoxUDP.TabIndex = 9;
            // 
            // buttonApply
            // 
            this.buttonApply.Location = new Point(263, 11);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new Size(72, 26);
            this.buttonApply.TabIndex = 10;
            this.buttonApply.Text = "Apply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new EventHandler(this.buttonApply_Click);
            // 
            // Options
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.listBoxUDP);
            this.Controls.Add(this.labelForwarding);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.labelListenPort);
            this.Controls.Add(this.numericUpDownPort);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.buttonAutoConfigure);
            this.Controls.Add(this.checkPatch);
            this.Name = "Options";
            this.Size = new Size(374, 152);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
