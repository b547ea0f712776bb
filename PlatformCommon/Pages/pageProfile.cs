using System.Windows.Forms;
using PlatformCommon.Interface;

namespace PlatformCommon.Pages
{
    /// <summary>
    /// The profile page. Its real form is the pages issue's; for now it shows its title.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class pageProfile : UserControl
    {
        public pageProfile(IPlatform platform)
        {
            Text = "Profile";
            Controls.Add(new Label { Text = "Profile", Dock = DockStyle.Top, AutoSize = false, Height = 24 });
        }
    }
}
