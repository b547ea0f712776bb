using System.Windows.Forms;
using PlatformCommon.Interface;

namespace Platforms.Base.K01.Pages
{
    /// <summary>
    /// K01's debug page. Its real form is the pages issue's; for now it shows its title.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class pageDebug : UserControl
    {
        public pageDebug(IPlatform platform)
        {
            Text = "Debug";
            Controls.Add(new Label { Text = "Debug", Dock = DockStyle.Top, AutoSize = false, Height = 24 });
        }
    }
}
