/*
 * Shows a row with a profile picker and the connection and state text. A 250 ms timer keeps the
 * picker in step with the ProfileManager. When the user commits a choice, that profile is selected
 * and saved to file. Refreshes happen when the timer fires, and the constructor also runs one at
 * once.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.Interface;

namespace Platforms.Base.TurnBox.Panels
{
    /// <summary>
    /// The wheel's connection and state, and the profile in use (choosing one selects it).
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class panelMain : UserControl
    {
        IPlatform _platform;
        ProfileManager profile;
        Label labelState = new Label();
        ComboBox comboProfile = new ComboBox();
        Timer timerGUI = new Timer();

        public panelMain(IPlatform platform)
        {
            _platform = platform;
            profile = (ProfileManager)platform.GetObject("Profile");

            FlowLayoutPanel fp = new FlowLayoutPanel();
            fp.Dock = DockStyle.Fill;
            Label labelProfile = new Label();
            labelProfile.Text = "Profile";
            labelProfile.AutoSize = true;
            labelProfile.Margin = new Padding(3, 7, 3, 3);
            comboProfile.DropDownStyle = ComboBoxStyle.DropDownList;
            comboProfile.Width = 200;
            comboProfile.DisplayMember = "Name";
            // SelectionChangeCommitted fires only on a user choice, not when the tick sets
            // SelectedItem, so the refresh never reselects or saves.
            comboProfile.SelectionChangeCommitted += comboProfile_SelectionChangeCommitted;
            labelState.AutoSize = true;
            labelState.Margin = new Padding(20, 7, 3, 3);
            fp.Controls.Add(labelProfile);
            fp.Controls.Add(comboProfile);
            fp.Controls.Add(labelState);
            Controls.Add(fp);

            timerGUI.Interval = 250;
            timerGUI.Tick += timerGUI_Tick;
            timerGUI.Start();
            timerGUI_Tick(null, null);
        }

        private void comboProfile_SelectionChangeCommitted(object sender, EventArgs e)
        {
            ProfileItem item = (ProfileItem)comboProfile.SelectedItem;
            // SelectedItem is null when nothing is chosen, and then nothing is selected.
            if (item != null)
                profile.SelectByKey(item.Key, saveToFile: true);
        }

        private void timerGUI_Tick(object sender, EventArgs e)
        {
            labelState.Text = (_platform.IsConnected ? "Connected" : "Disconnected") + "    " + _platform.GetObject("StateString");

            // Skipped while the list is open, so the items and selection are not reset under the
            // user.
            if (comboProfile.DroppedDown)
                return;
            // The items are rebuilt only when the manager's sequence of profiles differs from the
            // combo's.
            if (!comboProfile.Items.Cast<ProfileItem>().SequenceEqual(profile.Items))
            {
                comboProfile.Items.Clear();
                comboProfile.Items.AddRange(profile.Items.ToArray());
            }
            // Reapplied every tick. When no profile has SelectedProfileKey, FirstOrDefault gives
            // null and the combo shows no selection.
            comboProfile.SelectedItem = profile.Items.FirstOrDefault(i => i.Key == profile.SelectedProfileKey);
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is not in a components container, so it is disposed here.
            if (disposing)
                timerGUI.Dispose();
            base.Dispose(disposing);
        }
    }
}
