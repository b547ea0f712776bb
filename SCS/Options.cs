/*
 * A user control whose visible button lets the user pick a game root folder and copies a telemetry
 * plugin DLL from the application's Support Plugins folder into that game's plugin folders. Each
 * install handler shows a folder dialog, builds source and destination paths with Path.Combine,
 * and copies with overwrite. It reports the outcome through BetterDialog on the parent form,
 * turning any exception into a Failed message. No state is kept between clicks, so each click
 * checks the folder layout again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

using PlatformCommon;
using PlatformCommon.Controls;

namespace SCS
{
    /// <summary>
    /// Panel with a single visible button that installs the telemetry plugin into a chosen game
    /// folder.
    /// </summary>
    [DesignTimeVisible(false)]
    public class Options : UserControl
    {
        /// <summary>
        /// Created with Visible false at the same location as buttonInstallPlugin, so only the
        /// button shows.
        /// </summary>
        private CheckBox checkPatch;
        private Button buttonInstallPlugin;

        public Options()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies telemetry.dll from the application's Support Plugins folder into
        /// bin\win_x64\plugins and bin\win_x86\plugins under the chosen root. Each architecture is
        /// handled only if its bin folder already exists, and its plugins folder is created when
        /// missing.
        /// </summary>
        private void buttonInstallPlugin_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog openDialog = new FolderBrowserDialog();
            openDialog.Description = "Select Truck Simulator Root Folder";
            // Cancelling the dialog ends the handler without copying anything or showing a
            // message.
            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // Resolved from Application.StartupPath, so the source depends on the
                    // executable's folder rather than the current directory.
                    var pluginFolder = System.IO.Path.Combine(Application.StartupPath, "Support Plugins", "EuroTruckSimulator2_Plugin");

                    var x64Folder = System.IO.Path.Combine(openDialog.SelectedPath, "bin", "win_x64");
                    var x86Folder = System.IO.Path.Combine(openDialog.SelectedPath, "bin", "win_x86");
                    // Throwing here routes a wrong folder choice to the catch, so the user sees a
                    // message instead of nothing happening. For example, picking a parent folder
                    // that has no bin subfolder fails this way.
                    if (!System.IO.Directory.Exists(x64Folder) && !System.IO.Directory.Exists(x86Folder))
                        throw new System.IO.DirectoryNotFoundException("Neither bin\\win_x64 nor bin\\win_x86 is in " + openDialog.SelectedPath);

                    // The two architectures are checked independently. When both bin folders exist
                    // both get a copy, and when only one exists the other is skipped.
                    if (System.IO.Directory.Exists(x64Folder))
                    {
                        var x64pluginFolder = System.IO.Path.Combine(x64Folder, "plugins");
                        if (!System.IO.Directory.Exists(x64pluginFolder))
                            System.IO.Directory.CreateDirectory(x64pluginFolder);

                        // Overwrite is true, so reinstalling replaces an existing telemetry.dll.
                        System.IO.File.Copy(System.IO.Path.Combine(pluginFolder, "win_x64", "plugins", "telemetry.dll"), System.IO.Path.Combine(x64pluginFolder, "telemetry.dll"), true);
                    }

                    if (System.IO.Directory.Exists(x86Folder))
                    {
                        var x86pluginFolder = System.IO.Path.Combine(x86Folder, "plugins");
                        if (!System.IO.Directory.Exists(x86pluginFolder))
                            System.IO.Directory.CreateDirectory(x86pluginFolder);

                        System.IO.File.Copy(System.IO.Path.Combine(pluginFolder, "win_x86", "plugins", "telemetry.dll"), System.IO.Path.Combine(x86pluginFolder, "telemetry.dll"), true);
                    }

                    // Reached only after every applicable copy succeeded. If the x86 copy throws
                    // after the x64 copy worked, the x64 DLL stays installed but Failed is shown.
                    BetterDialog.ShowDialog(this.ParentForm, "Success", "Plugin installed successfully", "", "", "OK", ResourceCommon.StatusAnnotations_Complete_and_ok_32xLG_color);
                }
                catch (Exception ex)
                {
                    // Any failure, such as a missing source file or a denied write, is shown with
                    // the exception message instead of being rethrown.
                    BetterDialog.ShowDialog(this.ParentForm, "Failed", ex.Message, "", "", "OK", ResourceCommon.Security_Shields_Critical_32xLG_color);
                }
            }
        }

        private void installRFactor2Plugin_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog openDialog = new FolderBrowserDialog();
            openDialog.Description = "Select rFactor2 Root Folder";
            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    var pluginFolder = System.IO.Path.Combine(Application.StartupPath, "Support Plugins", "rFactor2_Plugin");

                    // Path.Combine with a single argument returns it unchanged, so pluginsPath is
                    // the selected folder itself.
                    var pluginsPath = System.IO.Path.Combine(openDialog.SelectedPath);

                    System.IO.Directory.CreateDirectory(pluginsPath);
                    if (!System.IO.Directory.Exists(pluginsPath))
                        System.IO.Directory.CreateDirectory(pluginsPath);

                    // Only the root is created above, so a missing Bin32\Plugins folder under it
                    // makes File.Copy throw, and the catch shows that message.
                    System.IO.File.Copy(System.IO.Path.Combine(pluginFolder, "Bin32", "Plugins", "rF2x86-PlatformOutput.dll"), System.IO.Path.Combine(pluginsPath, "Bin32", "Plugins", "rF2x86-PlatformOutput.dll"), true);
                    // Runs only if the 32-bit copy succeeded, because an exception there skips
                    // straight to the catch.
                    System.IO.File.Copy(System.IO.Path.Combine(pluginFolder, "Bin64", "Plugins", "rF2x64-PlatformOutput.dll"), System.IO.Path.Combine(pluginsPath, "Bin64", "Plugins", "rF2x64-PlatformOutput.dll"), true);

                    BetterDialog.ShowDialog(this.ParentForm, "Success", "Plugin installed successfully", "", "", "OK", ResourceCommon.StatusAnnotations_Complete_and_ok_32xLG_color);
                }
                catch (Exception ex)
                {
                    BetterDialog.ShowDialog(this.ParentForm, "Failed", ex.Message, "", "", "OK", ResourceCommon.Security_Shields_Critical_32xLG_color);
                }
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components stays null unless the designer adds container-owned components, and the
            // check avoids dereferencing it then.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Runs whether or not disposing is true, so the base control always releases its own
            // resources.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkPatch = new System.Windows.Forms.CheckBox();
            this.buttonInstallPlugin = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkPatch
            // 
            this.checkPatch.AutoSize = true;
            this.checkPatch.Location = new System.Drawing.Point(3, 3);
            this.checkPatch.Name = "checkPatch";
            this.checkPatch.Size = new System.Drawing.Size(119, 17);
            this.checkPatch.TabIndex = 0;
            this.checkPatch.Text = "Use Network Patch";
            this.checkPatch.UseVisualStyleBackColor = true;
            this.checkPatch.Visible = false;
            // 
            // buttonInstallPlugin
            // 
            this.buttonInstallPlugin.Location = new System.Drawing.Point(3, 3);
            this.buttonInstallPlugin.Name = "buttonInstallPlugin";
            this.buttonInstallPlugin.Size = new System.Drawing.Size(168, 38);
            this.buttonInstallPlugin.TabIndex = 1;
            this.buttonInstallPlugin.Text = "Install SCS Plugin...";
            this.buttonInstallPlugin.UseVisualStyleBackColor = true;
            this.buttonInstallPlugin.Click += new System.EventHandler(this.buttonInstallPlugin_Click);
            // 
            // Options
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.buttonInstallPlugin);
            this.Controls.Add(this.checkPatch);
            this.Name = "Options";
            this.Size = new System.Drawing.Size(386, 156);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
