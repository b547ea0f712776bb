using System.Windows.Forms;
using PlatformCommon.Interface;

namespace PlatformCommon.Pages
{
    /// <summary>
    /// The platform page (description, image, state). Its real form is the pages issue's; for now it shows its title.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class pagePlatform : UserControl
    {
        public pagePlatform(IPlatform platform)
        {
            Text = "Platform";
            Controls.Add(new Label { Text = "Platform", Dock = DockStyle.Top, AutoSize = false, Height = 24 });
        }
    }
}
