using System;
using System.Drawing;
using System.Windows.Forms;
using PlatformCommon;

namespace ForceControl
{
    static class Program
    {
        /// <summary>
        /// The host settings (ForceControlSettings), in the file "ForceControl" of the program's folder.
        /// </summary>
        public static SettingsManager Settings;

        public static void LoadSettings()
        {
            Settings = new SettingsManager();
            Settings.GenerateAttributes(typeof(ForceControlSettings));
            // The hotkeys' bindings, kept under their members' names (none stored: the default keys).
            Settings.GenerateAttributes(typeof(ForceControlHotKey));
            Settings.GenerateDefaultSettings();
            Settings.AddExtraType(typeof(Rectangle));
            Settings.AddExtraType(typeof(FormWindowState));
            Settings.LoadFromFile("", "ForceControl");
            Settings.VerifySettings();
        }

        public static void SaveSettings()
        {
            Settings.SaveToFile("", "ForceControl");
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            LoadSettings();
            Application.Run(new MainForm());
        }
    }
}
