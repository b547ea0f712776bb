using System.Windows.Forms;
using PlatformCommon.Interface;

namespace Platforms.Base.K01.Panels
{
    /// <summary>
    /// K01's control panel (motion, state, faults). Its real form is the pages issue's; for now it shows its title.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class panelMain : UserControl
    {
        public panelMain(IPlatform platform)
        {
            Text = "Motion";
            Controls.Add(new Label { Text = "Motion", Dock = DockStyle.Top, AutoSize = false, Height = 24 });
        }
    }
}
