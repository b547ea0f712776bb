/*
 * Provides a settings panel whose install button copies the bundled export.lua script into the
 * Scripts folder of the DCS and DCS.openbeta profiles under the user's Saved Games folder.
 * IsPluginInstalled looks only for the copy in the stable profile. InstallPlugin creates missing
 * Scripts folders and overwrites existing scripts. It reports success, or the message of any
 * caught exception, in a BetterDialog owned by the parent form. A second handler copies 32-bit and
 * 64-bit plugin DLLs into a folder the user picks and reports the result the same way.
 */
using PlatformCommon;
using PlatformCommon.Controls;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace DCS
{
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class Options : UserControl
    {
        public Options()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read from the file system on every access, with nothing cached, so a fresh install or a
        /// deleted script shows up on the next read.
        /// </summary>
        public bool IsPluginInstalled
        {
            get
            {
                // user folder
                string profilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Saved Games", "DCS");
                string scriptPath = Path.Combine(profilePath, "Scripts");

                // Only the stable "Saved Games\DCS" profile is checked. A script present only
                // under DCS.openbeta still counts as not installed.
                return File.Exists(Path.Combine(scriptPath, "export.lua"));
            }
        }

        private void buttonInstall_Click(object sender, EventArgs e)
        {
            InstallPlugin();
        }

        /// <summary>
        /// Public, so it can run without the button. The two profiles are handled independently:
        /// with only the openbeta profile present, the stable branch is skipped and success comes
        /// from the beta branch alone.
        /// </summary>
        public void InstallPlugin()
        {
            try
            {
                bool success = false;

                // The source script is expected in "Support Plugins\DCS_Plugin" under the
                // application's startup folder.
                string installPath = Path.Combine(Application.StartupPath, "Support Plugins", "DCS_Plugin");

                string profilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Saved Games", "DCS");
                string betaProfilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Saved Games", "DCS.openbeta");
                string scriptPath = Path.Combine(profilePath, "Scripts");
                string betaScriptPath = Path.Combine(betaProfilePath, "Scripts");

                // Fails early only when neither profile exists. Either profile alone is enough to
                // continue.
                if (!Directory.Exists(profilePath) && !Directory.Exists(betaProfilePath))
                    throw new Exception("DCS and DCS.openbeta path not found");

                // stable version
                if (Directory.Exists(profilePath))
                {
                    // The Scripts folder is created when missing. An existing export.lua is
                    // overwritten because overwrite is true.
                    if (!Directory.Exists(scriptPath))
                        Directory.CreateDirectory(scriptPath);
                    // CreateDirectory throws rather than returning when it cannot create the
                    // folder, so a failure there ends in the catch block and the copy never runs.
                    if (Directory.Exists(scriptPath))
                        File.Copy(Path.Combine(installPath, "export.lua"), Path.Combine(scriptPath, "export.lua"), true);
                    success = true;
                }

                // beta version
                if (Directory.Exists(betaProfilePath))
                {
                    // Same steps as the stable branch. If the stable copy already succeeded and
                    // this one throws, the stable script stays installed but the user sees only
                    // the failure message.
                    if (!Directory.Exists(betaScriptPath))
                        Directory.CreateDirectory(betaScriptPath);
                    if (Directory.Exists(betaScriptPath))
                        File.Copy(Path.Combine(installPath, "export.lua"), Path.Combine(betaScriptPath, "export.lua"), true);
                    success = true;
                }

                // Each existing profile sets success, so this is reached only if both profile
                // folders disappear after the early existence check.
                if (!success)
                    throw new Exception("Unknown Error");

                // Shown only after both branches finish, so a partial install never reports
                // success.
                BetterDialog.ShowDialog(ParentForm,
                    "Success",
                    "Plugin installed successfully",
                    "", "",
                    "OK", ResourceCommon.StatusAnnotations_Complete_and_ok_32xLG_color);

            }
            catch (Exception ex)
            {
                // Every error, such as a missing source export.lua or denied access, is shown to
                // the user with its message and not rethrown.
                BetterDialog.ShowDialog(ParentForm,
                    "Failed",
                    ex.Message,
                    "", "",
                    "OK", ResourceCommon.Security_Shields_Critical_32xLG_color);
            }
        }

        /// <summary>
        /// Asks for a root folder and copies the 32-bit and 64-bit DLLs from the bundled plugin
        /// folder into its Bin32\Plugins and Bin64\Plugins subfolders, overwriting existing copies.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fld = new FolderBrowserDialog();
            fld.Description = "Select rFactor2 Root Folder";
            // A cancelled dialog does nothing.
            if (fld.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    string installPath = Path.Combine(Application.StartupPath, "Support Plugins", "rFactor2_Plugin");

                    string rootPath = Path.Combine(fld.SelectedPath);
                    Directory.CreateDirectory(Path.Combine(rootPath));
                    if (!Directory.Exists(rootPath))
                        Directory.CreateDirectory(rootPath);
                    // Only the selected root is created. The Bin32\Plugins and Bin64\Plugins
                    // subfolders must already exist, or File.Copy throws and the catch shows its
                    // message. If this copy succeeds and the next one fails, the 32-bit DLL stays
                    // in place.
                    File.Copy(Path.Combine(installPath, "Bin32", "Plugins", "rF2x86-PlatformOutput.dll"), Path.Combine(rootPath, "Bin32", "Plugins", "rF2x86-PlatformOutput.dll"), true);
                    File.Copy(Path.Combine(installPath, "Bin64", "Plugins", "rF2x64-PlatformOutput.dll"), Path.Combine(rootPath, "Bin64", "Plugins", "rF2x64-PlatformOutput.dll"), true);

                    BetterDialog.ShowDialog(ParentForm,
                        "Success",
                        "Plugin installed successfully",
                        "", "",
                        "OK", ResourceCommon.StatusAnnotations_Complete_and_ok_32xLG_color);

                }
                catch (Exception ex)
                {
                    BetterDialog.ShowDialog(ParentForm,
                        "Failed",
                        ex.Message,
                        "", "",
                        "OK", ResourceCommon.Security_Shields_Critical_32xLG_color);
                }
            }

        }
    }
}
