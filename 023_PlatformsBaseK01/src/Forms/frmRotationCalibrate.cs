using System.Windows.Forms;
using PlatformCommon.Interface;

namespace Platforms.Base.K01.Forms
{
    /// <summary>
    /// The rotation calibration dialog of tethered platforms. Its real form is the pages issue's; for now it shows its title.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class frmRotationCalibrate : Form
    {
        public frmRotationCalibrate(IPlatform platform)
        {
            Text = "Rotation Calibration";
            Controls.Add(new Label { Text = "Rotation Calibration", Dock = DockStyle.Top, AutoSize = false, Height = 24 });
        }
    }
}
