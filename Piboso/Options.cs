/*
 * Settings panel whose two buttons copy a bundled plugin file into a game folder the user picks.
 * The file comes from "Support Plugins\PiBoSo_Plugins" under the program's startup folder. Each
 * handler builds the target plugins folder, creates it if needed and overwrites any earlier copy.
 * It then shows either a success dialog or the exception message. Cancelling the folder dialog
 * does nothing.
 */
using System;
using System.IO;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.Controls;

namespace Piboso
{
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class Options : UserControl
    {
        public Options()
        {
            InitializeComponent();
        }

        private void buttonInstallWRS_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog() { Description = "Select WorldRacingSeries Root Folder" };

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    var pluginFolder = Path.Combine(Application.StartupPath, "Support Plugins", "PiBoSo_Plugins");

                    // This game's plugins sit one level deeper, under "wrs\plugins" below the
                    // chosen root.
                    string destPath = Path.Combine(dlg.SelectedPath, "wrs", "plugins");
                    // CreateDirectory leaves an existing folder as it is, so installing again over
                    // an earlier install still works.
                    Directory.CreateDirectory(destPath);

                    if (!Directory.Exists(destPath))
                        throw new Exception("'wrs\\plugins' path not found");

                    // Passing true overwrites an existing plugin file. A missing source file
                    // throws and ends in the Failed dialog.
                    File.Copy(Path.Combine(pluginFolder, "WRS.dlo"), Path.Combine(destPath, "WRS.dlo"), true);

                    BetterDialog.ShowDialog(ParentForm, "Success", $"Plugin installed successfully", "", "", "OK", ResourceCommon.StatusAnnotations_Complete_and_ok_32xLG_color);
                }
                catch (Exception ex)
                {
                    BetterDialog.ShowDialog(ParentForm, "Failed", ex.Message, "", "", "OK", ResourceCommon.Security_Shields_Critical_32xLG_color);
                }
            }
        }

        private void buttonInstallKRP_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog() { Description = "Select KartRacingPro Root Folder" };

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    var pluginFolder = Path.Combine(Application.StartupPath, "Support Plugins", "PiBoSo_Plugins");

                    // For this game the plugins folder sits directly under the chosen root.
                    string destPath = Path.Combine(dlg.SelectedPath, "plugins");
                    Directory.CreateDirectory(destPath);

                    if (!Directory.Exists(destPath))
                        throw new Exception("'plugins' path not found");

                    // Same copy as the other button, with the same overwrite and the same failure
                    // path.
                    File.Copy(Path.Combine(pluginFolder, "KRP.dlo"), Path.Combine(destPath, "KRP.dlo"), true);

                    BetterDialog.ShowDialog(ParentForm, "Success", $"Plugin installed successfully", "", "", "OK", ResourceCommon.StatusAnnotations_Complete_and_ok_32xLG_color);
                }
                catch (Exception ex)
                {
                    BetterDialog.ShowDialog(ParentForm, "Failed", ex.Message, "", "", "OK", ResourceCommon.Security_Shields_Critical_32xLG_color);
                }
            }
        }
    }
}
