using System;
using System.Globalization;
using System.Windows.Forms;
using PlatformCommon.Interface;

namespace PlatformCommon.Pages
{
    /// <summary>
    /// The platform's settings, one row per key of its SettingsManager, edited as the type of the
    /// setting's default (SettingsAttributes) allows: a check box, a list of the enum's values, or
    /// a text that must convert to the type (else it is refused). The platform applies and saves a
    /// change (its SettingsChanged handler). K01 and TurnBox name this page pageSettings.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class pageSettingsCommon : UserControl
    {
        SettingsManager settings;

        public pageSettingsCommon(IPlatform platform)
        {
            settings = (SettingsManager)platform.GetObject("Settings");
            InitializeComponent();

            panelSettings.SuspendLayout();
            foreach (string key in settings.Keys)
            {
                Control edit = CreateEdit(key);
                if (edit == null)
                    continue;
                edit.Name = key;
                Label label = new Label { Text = key, Width = 200, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
                FlowLayoutPanel row = new FlowLayoutPanel { Width = 450, Height = 28, Margin = new Padding(0) };
                row.Controls.Add(label);
                row.Controls.Add(edit);
                panelSettings.Controls.Add(row);
            }
            panelSettings.ResumeLayout();

            Utilities.FixChildControls(this);
        }

        Control CreateEdit(string key)
        {
            object value = settings.GetValue(key);
            Type type = (settings.GetAttributes(key).DefaultValue ?? value)?.GetType();
            if (type == typeof(bool))
            {
                CheckBox check = new CheckBox { Checked = Convert.ToBoolean(value) };
                check.CheckedChanged += (s, e) => { if (check.Checked != settings.GetBool(key)) settings.SetValue(key, check.Checked); };
                return check;
            }
            if (type != null && type.IsEnum)
            {
                ComboBox combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
                foreach (object item in Enum.GetValues(type))
                    combo.Items.Add(item);
                combo.SelectedItem = value;
                combo.SelectionChangeCommitted += (s, e) => settings.SetValue(key, combo.SelectedItem);
                return combo;
            }
            if (type == null || !(type.IsPrimitive || type == typeof(string)))
                return null;
            TextBox text = new TextBox { Width = 150, Text = Convert.ToString(value, CultureInfo.CurrentCulture) };
            text.Leave += (s, e) => CommitText(key, type, text);
            text.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) CommitText(key, type, text); };
            return text;
        }

        /// <summary>
        /// Shows the values again when the page comes up (other pages and actions set some too).
        /// </summary>
        private void pageSettingsCommon_VisibleChanged(object sender, EventArgs e)
        {
            if (!Visible)
                return;
            foreach (Control row in panelSettings.Controls)
            {
                Control edit = row.Controls[1];
                object value = settings.GetValue(edit.Name);
                if (edit is CheckBox check)
                    check.Checked = Convert.ToBoolean(value);
                else if (edit is ComboBox combo)
                    combo.SelectedItem = value;
                else if (!edit.Focused)
                    edit.Text = Convert.ToString(value, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Stores the text converted to the setting's type; a text that does not convert is
        /// refused and the stored value shown again.
        /// </summary>
        void CommitText(string key, Type type, TextBox text)
        {
            object current = settings.GetValue(key);
            object value;
            try
            {
                value = Convert.ChangeType(text.Text, type, CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                labelMessage.Text = key + ": \"" + text.Text + "\" refused, it must be a value of type " + type.Name + ".";
                text.Text = Convert.ToString(current, CultureInfo.CurrentCulture);
                return;
            }
            labelMessage.Text = "";
            if (!value.Equals(current))
                settings.SetValue(key, value);
        }
    }
}
