/*
 * Checks that SaveLayout writes the window's bounds and state to the settings, LoadSettings reads
 * them back, and a new MainForm takes those bounds.
 */
using System.Drawing;
using System.Windows.Forms;
using ForceControl;
using Xunit;

namespace ForceControl.Tests
{
    public class HostTests
    {
        [Fact]
        public void WindowLayoutSurvivesSaveAndLoad()
        {
            Program.LoadSettings();
            using (var form = new MainForm())
            {
                form.Bounds = new Rectangle(40, 50, 900, 640);
                form.SaveLayout();
            }
            // Reloading shows the layout reached the saved settings, not only memory.
            Program.LoadSettings();
            Assert.Equal(new Rectangle(40, 50, 900, 640), Program.Settings.GetValue(ForceControlSettings.WindowPosition));
            Assert.Equal(FormWindowState.Normal, Program.Settings.GetValue(ForceControlSettings.WindowState));
            using (var form = new MainForm())
                Assert.Equal(new Rectangle(40, 50, 900, 640), form.Bounds);
        }
    }
}
