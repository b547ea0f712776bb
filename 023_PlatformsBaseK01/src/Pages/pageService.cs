using System.Windows.Forms;
using PlatformCommon.Interface;

namespace Platforms.Base.K01.Pages
{
    /// <summary>
    /// K01's service page. Its real form is the pages issue's; for now it shows its title.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class pageService : UserControl
    {
        public pageService(IPlatform platform)
        {
            Text = "Service";
            Controls.Add(new Label { Text = "Service", Dock = DockStyle.Top, AutoSize = false, Height = 24 });
        }
    }
}
