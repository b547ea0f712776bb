using System;
using System.Drawing;
using System.Windows.Forms;

namespace ForceControl
{
    /// <summary>
    /// The main window: the navigation on the left (splitNavigation.Panel1), the pages on the right
    /// (splitPages.Panel1) over the control panel (splitPages.Panel2). Each part that
    /// joins the window has its own partial file.
    /// </summary>
    public partial class MainForm : Form
    {
        public MainForm()
        {
            InitializeComponent();
            LoadLayout();
            InitModules();
            InitPlatform();
            InitHotKeys();
            InitRemote();
        }

        // Each part that joins the window implements its own in a partial file of its own.
        partial void InitModules();
        partial void InitPlatform();
        partial void InitHotKeys();
        partial void InitRemote();
        partial void CloseRemote();
        partial void ClosePlatform(FormClosingEventArgs e);
        partial void CloseModules();

        /// <summary>
        /// Applies the saved window position, state, splitters and toolbar.
        /// </summary>
        public void LoadLayout()
        {
            var settings = Program.Settings;
            if (settings.GetValue(ForceControlSettings.WindowPosition) is Rectangle bounds && bounds.Width > 0 && bounds.Height > 0)
                Bounds = bounds;
            if (settings.GetValue(ForceControlSettings.WindowState) is FormWindowState state && state != FormWindowState.Minimized)
                WindowState = state;
            if (settings.GetValue(ForceControlSettings.WindowSplitter1) is int splitter1 && splitter1 > 0)
                splitNavigation.SplitterDistance = splitter1;
            if (settings.GetValue(ForceControlSettings.WindowSplitter2) is int splitter2 && splitter2 > 0)
                splitPages.SplitterDistance = splitter2;
            menuToolbar.Checked = settings.GetBool(ForceControlSettings.WindowToolbarVisible);
            toolStrip.Visible = menuToolbar.Checked;
        }

        /// <summary>
        /// Stores the layout in the host settings and saves them.
        /// </summary>
        public void SaveLayout()
        {
            var settings = Program.Settings;
            settings.SetValue(ForceControlSettings.WindowState, WindowState == FormWindowState.Minimized ? FormWindowState.Normal : WindowState, false);
            settings.SetValue(ForceControlSettings.WindowPosition, WindowState == FormWindowState.Normal ? Bounds : RestoreBounds, false);
            settings.SetValue(ForceControlSettings.WindowSplitter1, splitNavigation.SplitterDistance, false);
            settings.SetValue(ForceControlSettings.WindowSplitter2, splitPages.SplitterDistance, false);
            settings.SetValue(ForceControlSettings.WindowToolbarVisible, menuToolbar.Checked, false);
            Program.SaveSettings();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            ClosePlatform(e);
            if (e.Cancel)
                return;
            CloseRemote();
            CloseModules();
            SaveLayout();
        }

        private void menuExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void menuToolbar_CheckedChanged(object sender, EventArgs e)
        {
            toolStrip.Visible = menuToolbar.Checked;
        }
    }
}
