/*
 * Supplies the settings panel for the game. Its button rewrites the game's cfg.txt so that OutSim
 * and OutGauge output goes to the local ports Telemetry listens on. The click handler picks the
 * file with a dialog and passes the path to UpdateCFG, which rewrites it in place. The handler
 * then shows either a success dialog or the exception message. A second handler copies plugin
 * scripts into a folder the user picks, and it reports its result the same way.
 */
using PlatformCommon;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace LFS
{
    [DesignTimeVisible(false)]
    public partial class Options : UserControl
    {
        SettingsManager Settings = new SettingsManager();

        public enum SettingsLFS
        {
            /// <summary>
            /// The attribute's default matches the initial value of the ResampleData field below.
            /// </summary>
            [SettingsAttributes(DefaultValue = true)]
			ResampleData = 0,
        }

        public bool ResampleData = true;

        private bool bIgnore;

        public Options()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the whole file, then replaces every line that contains a known key with that key's
        /// fixed value, and writes all lines back. Matching uses Contains, so any extra text on the
        /// line is discarded. For example, "OutSim Port 29999" becomes "OutSim Port 32002". Keys
        /// missing from the file are not added. The file is rewritten even when no line matched.
        /// Read or write exceptions are not caught here; they reach the caller.
        /// </summary>
        private void UpdateCFG(string path)
        {
            string[] lines = File.ReadAllLines(path);
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Contains("OutSim Mode"))
                    lines[i] = "OutSim Mode 2";
                if (lines[i].Contains("OutSim Delay"))
                    lines[i] = "OutSim Delay 1";
                if (lines[i].Contains("OutSim IP"))
                    lines[i] = "OutSim IP 127.0.0.1";
                if (lines[i].Contains("OutSim Port"))
                    lines[i] = "OutSim Port 32002";
                if (lines[i].Contains("OutSim ID"))
                    lines[i] = "OutSim ID 0";
                // This key is written here but is not listed in the module's manual instructions.
                if (lines[i].Contains("OutSim Opts"))
                    lines[i] = "OutSim Opts 1FF";
                if (lines[i].Contains("OutGauge Mode"))
                    lines[i] = "OutGauge Mode 2";
                if (lines[i].Contains("OutGauge Delay"))
                    lines[i] = "OutGauge Delay 1";
                if (lines[i].Contains("OutGauge IP"))
                    lines[i] = "OutGauge IP 127.0.0.1";
                if (lines[i].Contains("OutGauge Port"))
                    lines[i] = "OutGauge Port 32003";
                if (lines[i].Contains("OutGauge ID"))
                    lines[i] = "OutGauge ID 0";
            }
            // The original file is overwritten in full. Lines are joined with the environment's
            // newline.
            File.WriteAllLines(path, lines);
        }

        private void buttonAutoConfigure_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();

            ofd.Title = "Browse for LFS cfg.txt file";
            ofd.InitialDirectory = @"c:\";
            // The filter only lists files named exactly cfg.txt.
            ofd.Filter = "cfg.txt (cfg.txt)|cfg.txt";
            ofd.FilterIndex = 1;
            // RestoreDirectory puts the process's current directory back after the dialog closes.
            ofd.RestoreDirectory = true;

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // Any failure in UpdateCFG, such as a missing file or denied access, is caught.
                // Its message is shown instead of being thrown further.
                try
                {
                    UpdateCFG(ofd.FileName);
                    PlatformCommon.Controls.BetterDialog.ShowDialog(this.ParentForm, "Success", "File updated.", "", "", "OK", ResourceCommon.StatusAnnotations_Complete_and_ok_32xLG_color);
                }
                catch (Exception f)
                {
                    PlatformCommon.Controls.BetterDialog.ShowDialog(this.ParentForm, "Failed", f.Message, "", "", "OK", ResourceCommon.StatusAnnotations_Critical_32xLG_color);
                }
            }
        }

        /// <summary>
        /// Copies outsimfd.lua from the application's Support Plugins\BeamNG_Plugin folder into the
        /// chosen root's lua\vehicle\extensions folder. It also copies the version from the
        /// plugin's auto subfolder into extensions\auto.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.Description = "Select BeamNG Root Folder";
            if(fbd.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    string pluginPath = Path.Combine(Application.StartupPath, @"Support Plugins", "BeamNG_Plugin");
                    string extensionsPath = Path.Combine(fbd.SelectedPath, "lua", "vehicle", "extensions");
                    string extensionPath = Path.Combine(Application.StartupPath, @"Support Plugins", "BeamNG_Plugin", "auto");
                    string extensionDestinationPath = Path.Combine(fbd.SelectedPath, "lua", "vehicle", "extensions", "auto");

                    // The extensions folder must already exist under the chosen root, or the
                    // exception below reports it. Only the auto subfolder is created, and
                    // CreateDirectory does nothing if that folder is already there.
                    if (Directory.Exists(extensionsPath))
                    {
                        Directory.CreateDirectory(extensionDestinationPath);
                    }
                    else
                        throw new Exception("'lua\\vehicle\\extensions' path not found");

                    // The overwrite flag is true, so running this again replaces earlier copies. A
                    // missing source file throws and is reported in the failure dialog.
                    File.Copy(Path.Combine(pluginPath, "outsimfd.lua"), Path.Combine(extensionsPath, "outsimfd.lua"), true);
                    File.Copy(Path.Combine(extensionPath, "outsimfd.lua"), Path.Combine(extensionDestinationPath, "outsimfd.lua"), true);
                    PlatformCommon.Controls.BetterDialog.ShowDialog(this.ParentForm, "Success", "Plugin installed successfully", "", "", "OK", ResourceCommon.StatusAnnotations_Complete_and_ok_32xLG_color);
                }
                catch(Exception ex)
                {
                    PlatformCommon.Controls.BetterDialog.ShowDialog(this.ParentForm, "Failed", ex.Message, "", "", "OK", ResourceCommon.Security_Shields_Critical_32xLG_color);
                }

            }
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
        }
    }
}
