using System.Windows.Forms;
using PlatformCommon.Interface;

namespace Platforms.Base.K01.Pages
{
    /// <summary>
    /// K01's settings page. Its real form is the pages issue's; for now it shows its title.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class pageSettings : UserControl
    {
        public pageSettings(IPlatform platform)
        {
            Text = "Settings";
            Controls.Add(new Label { Text = "Settings", Dock = DockStyle.Top, AutoSize = false, Height = 24 });
        }
    }
}
