using System.Windows.Forms;

namespace BEAMNG
{
    /// <summary>
    /// BeamNG's options panel. The module has no settings: the game's plugin scripts send to UDP
    /// port 32002 (see the module's description).
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class Options : UserControl
    {
        public Options()
        {
            this.Name = "Options";
            this.Size = new System.Drawing.Size(374, 152);
        }
    }
}
