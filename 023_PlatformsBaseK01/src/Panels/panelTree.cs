using System.Windows.Forms;
using PlatformCommon.Interface;

namespace Platforms.Base.K01.Panels
{
    /// <summary>
    /// K01's navigation panel. Its real form is the pages issue's; for now it shows its title.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class panelTree : UserControl
    {
        public panelTree(IPlatform platform)
        {
            Text = "Pages";
            Controls.Add(new Label { Text = "Pages", Dock = DockStyle.Top, AutoSize = false, Height = 24 });
        }
    }
}
