using System.Windows.Forms;
using PlatformCommon.Interface;

namespace Platforms.Base.K01.Pages
{
    /// <summary>
    /// K01's monitor page. Its real form is the pages issue's; for now it shows its title.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class pageMonitor : UserControl
    {
        public pageMonitor(IPlatform platform)
        {
            Text = "Monitor";
            Controls.Add(new Label { Text = "Monitor", Dock = DockStyle.Top, AutoSize = false, Height = 24 });
        }
    }
}
