using System.Windows.Forms;
using PlatformCommon.Interface;

namespace Platforms.Base.K01.Pages
{
    /// <summary>
    /// K01's sessions page. Its real form is the pages issue's; for now it shows its title.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class pageSession : UserControl
    {
        public pageSession(IPlatform platform)
        {
            Text = "Sessions";
            Controls.Add(new Label { Text = "Sessions", Dock = DockStyle.Top, AutoSize = false, Height = 24 });
        }
    }
}
