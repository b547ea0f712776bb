using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using PlatformCommon.Interface;

namespace PlatformCommon.Pages
{
    /// <summary>
    /// The platform's profiles: select, add (a copy of the selected one) and remove them, and edit
    /// the selected profile's values as ProfileManager's attributes describe them (simple mode shows
    /// the simple and header values only). A value is shown as stored / Scale, and a typed one is
    /// stored times Scale; a typed value outside the attribute's Min..Max is refused. An edit is
    /// applied through the profile's events and saved.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class pageProfile : UserControl
    {
        IPlatform _platform;
        ProfileManager profile;

        public pageProfile(IPlatform platform)
        {
            _platform = platform;
            profile = (ProfileManager)platform.GetObject("Profile");
            InitializeComponent();

            checkSimple.Checked = profile.SimpleMode;
            FillProfiles();
            FillValues();

            Utilities.FixChildControls(this);
        }

        void FillProfiles()
        {
            comboProfile.Items.Clear();
            comboProfile.Items.AddRange(profile.Items.ToArray());
            comboProfile.SelectedItem = profile.Selected;
        }

        /// <summary>
        /// One row per visible attribute: its name, the selected profile's value, units and range.
        /// </summary>
        void FillValues()
        {
            panelValues.SuspendLayout();
            panelValues.Controls.Clear();
            string category = null;
            foreach (ProfileAttribute attribute in profile.Attributes)
            {
                if (!attribute.Visible || (profile.SimpleMode && !attribute.Simple && !attribute.Header))
                    continue;
                if (attribute.Category != category)
                    AddHeading(category = attribute.Category, System.Drawing.FontStyle.Bold);
                if (attribute.Header && !String.IsNullOrEmpty(attribute.HeaderText))
                    AddHeading(attribute.HeaderText, System.Drawing.FontStyle.Italic);

                Label label = new Label { Text = attribute.Name, Width = 200, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
                TextBox text = new TextBox { Name = attribute.Key, Width = 80, Tag = attribute };
                Label range = new Label { Text = attribute.Units + "  (" + attribute.Min + " to " + attribute.Max + ")", AutoSize = true, Margin = new Padding(3, 6, 3, 3) };
                toolTip.SetToolTip(label, attribute.Tip);
                text.Leave += (s, e) => CommitValue(text);
                text.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) CommitValue(text); };

                FlowLayoutPanel row = new FlowLayoutPanel { Width = 450, Height = 28, Margin = new Padding(0) };
                row.Controls.Add(label);
                row.Controls.Add(text);
                row.Controls.Add(range);
                panelValues.Controls.Add(row);
            }
            panelValues.ResumeLayout();
            ShowValues();
        }

        void AddHeading(string text, System.Drawing.FontStyle style)
        {
            panelValues.Controls.Add(new Label { Text = text, Font = new System.Drawing.Font(Font, style), Width = 450, Height = 22, TextAlign = System.Drawing.ContentAlignment.BottomLeft });
        }

        void ShowValues()
        {
            ProfileItem selected = profile.Selected;
            foreach (TextBox text in panelValues.Controls.OfType<FlowLayoutPanel>().SelectMany(r => r.Controls.OfType<TextBox>()))
                text.Text = Shown((ProfileAttribute)text.Tag, selected.GetValue(text.Name)).ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>The stored value in the shown units (rounded, so that 0.07 shows as 7).</summary>
        static double Shown(ProfileAttribute attribute, double stored)
        {
            return Math.Round(stored / attribute.Scale, 9);
        }

        /// <summary>
        /// Takes a typed value within the attribute's range into the selected profile and saves it;
        /// anything else is refused and the stored value shown again.
        /// </summary>
        void CommitValue(TextBox text)
        {
            ProfileAttribute attribute = (ProfileAttribute)text.Tag;
            double current = Shown(attribute, profile.Selected.GetValue(attribute.Key));
            if (!Double.TryParse(text.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double value) || value < attribute.Min || value > attribute.Max)
            {
                labelMessage.Text = attribute.Name + ": \"" + text.Text + "\" refused, the value must be from " + attribute.Min + " to " + attribute.Max + ".";
                text.Text = current.ToString(CultureInfo.CurrentCulture);
                return;
            }
            if (value == current)
                return;
            labelMessage.Text = "";
            profile.SetValue(attribute.Key, value * attribute.Scale);
            profile.Update(profile.Selected);
            ShowValues();
        }

        private void comboProfile_SelectionChangeCommitted(object sender, EventArgs e)
        {
            ProfileItem item = (ProfileItem)comboProfile.SelectedItem;
            if (item == null)
                return;
            profile.SelectByKey(item.Key, true);
            ShowValues();
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            string name = textName.Text.Trim();
            if (name == "" || profile.Get(name) != null)
            {
                labelMessage.Text = "Give the new profile a name no other profile has.";
                return;
            }
            labelMessage.Text = "";
            profile.Add(new ProfileItem(name, profile.Selected, false), true, true);
            profile.SelectByKey(name, true);
            textName.Text = "";
            FillProfiles();
            ShowValues();
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            ProfileItem item = profile.Selected;
            if (item == profile.DefaultProfile)
            {
                labelMessage.Text = "The default profile cannot be removed.";
                return;
            }
            profile.Remove(item.Key);
            profile.SaveToFile(_platform.Name);
            FillProfiles();
            ShowValues();
        }

        private void checkSimple_CheckedChanged(object sender, EventArgs e)
        {
            if (profile.SimpleMode != checkSimple.Checked)
            {
                profile.SimpleMode = checkSimple.Checked;
                profile.SaveToFile(_platform.Name);
            }
            FillValues();
        }

        private void timerGUI_Tick(object sender, EventArgs e)
        {
            // A profile selected elsewhere (hotkey, remote, panel) or the simple mode toggled by its
            // action shows here too.
            if (!Visible || comboProfile.DroppedDown)
                return;
            if (comboProfile.SelectedItem != profile.Selected || comboProfile.Items.Count != profile.Items.Count)
            {
                FillProfiles();
                if (!panelValues.ContainsFocus)
                    ShowValues();
            }
            if (checkSimple.Checked != profile.SimpleMode)
                checkSimple.Checked = profile.SimpleMode;
        }
    }
}
