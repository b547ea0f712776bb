using System;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.Interface;

namespace Platforms.Base.TurnBox.Pages
{
    /// <summary>
    /// The wheel's settings (SettingsTurnBox): a check box for each on/off setting, a number for
    /// each numeric one. A change goes to the settings, which send it to the wheel and save it.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class pageSettings : UserControl
    {
        IPlatform _platform;
        SettingsManager settings;

        public pageSettings(IPlatform platform)
        {
            _platform = platform;
            settings = (SettingsManager)platform.GetObject("Settings");

            FlowLayoutPanel fpMain = new FlowLayoutPanel();
            fpMain.Dock = DockStyle.Fill;
            fpMain.FlowDirection = FlowDirection.TopDown;
            fpMain.WrapContents = false;
            fpMain.AutoScroll = true;
            Controls.Add(fpMain);

            foreach (SettingsTurnBox key in Enum.GetValues(typeof(SettingsTurnBox)))
            {
                object value = settings.GetValue(key);
                Control edit;

                if (value is bool)
                {
                    CheckBox check = new CheckBox();
                    check.Checked = (bool)value;
                    check.CheckedChanged += (s, e) => settings.SetValue(key, check.Checked);
                    edit = check;
                }
                else if (value is int)
                {
                    NumericUpDown number = new NumericUpDown();
                    number.Maximum = short.MaxValue;
                    number.Value = Math.Min(short.MaxValue, Math.Max(0, (int)value));
                    number.ValueChanged += (s, e) => settings.SetValue(key, (int)number.Value);
                    edit = number;
                }
                else
                {
                    continue;
                }

                edit.Name = key.ToString();
                Label label = new Label();
                label.Text = key.ToString();
                label.Width = 200;
                label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

                FlowLayoutPanel fp = new FlowLayoutPanel();
                fp.FlowDirection = FlowDirection.LeftToRight;
                fp.Width = 400;
                fp.Height = 30;
                fp.Controls.Add(label);
                fp.Controls.Add(edit);
                fpMain.Controls.Add(fp);
            }
        }
    }
}
