/*
 * Shows the platform's fixed description, image and details once, at construction. A 250 ms
 * designer timer then refreshes the state text and the connection label and icon.
 */
using System;
using System.Windows.Forms;
using PlatformCommon.Interface;

namespace PlatformCommon.Pages
{
    /// <summary>
    /// The platform's description and image, its state and its connection.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class pagePlatform : UserControl
    {
        IPlatform _platform;

        public pagePlatform(IPlatform platform)
        {
            _platform = platform;
            InitializeComponent();

            PlatformDescription description = platform.Description;
            labelDescription.Text = description.Description;
            pictureImage.Image = platform.Image;
            // Each field goes on its own line; a null field shows as empty, because string
            // concatenation treats null as "".
            labelDetails.Text =
                "Name: " + platform.Name + Environment.NewLine +
                "Variant: " + description.Variant + Environment.NewLine +
                "Base: " + description.Base + Environment.NewLine +
                "Type: " + description.Type + Environment.NewLine +
                "Capabilities: " + description.Caps + Environment.NewLine +
                "Hardware Revision: " + description.HardwareRevision;
            // Fills in the state and connection at once rather than waiting for the first tick.
            timerGUI_Tick(null, null);

            Utilities.FixChildControls(this);
        }

        private void timerGUI_Tick(object sender, EventArgs e)
        {
            labelState.Text = "State: " + _platform.GetObject("StateString");
            labelConnection.Text = _platform.IsConnected ? "Connected" : "Not Connected";
            // Reads IsConnected again, so the label and the icon can disagree for one tick if the
            // connection changes between the two reads.
            pictureStatus.Image = _platform.IsConnected ? ResourceCommon.StatusAnnotations_Complete_and_ok_32xLG_color : ResourceCommon.StatusAnnotations_Blocked_32xLG_color;
        }
    }
}
