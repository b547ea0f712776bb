/*
 * Builds a top-down column of 200-pixel buttons once, in the constructor. It adds one button per
 * action in the "service" or "control" category, in the manager's order, then two that open the
 * firmware and G27 dialogs. Actions added to the manager later get no button.
 */
using System;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.Interface;
using Platforms.Base.TurnBox.Forms;

namespace Platforms.Base.TurnBox.Pages
{
    /// <summary>
    /// The service and control actions as buttons, and the firmware update and G27 map dialogs.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class pageService : UserControl
    {
        IPlatform _platform;

        public pageService(IPlatform platform)
        {
            _platform = platform;
            ActionManager actions = (ActionManager)platform.GetObject("Action");

            FlowLayoutPanel fpMain = new FlowLayoutPanel();
            fpMain.Dock = DockStyle.Fill;
            fpMain.FlowDirection = FlowDirection.TopDown;
            Controls.Add(fpMain);

            foreach (ActionItem item in actions.Items)
            {
                if (item.Category != "service" && item.Category != "control")
                    continue;
                // Each lambda captures its own key and calls ExecuteAction directly, without
                // queueing, with empty arguments.
                string key = item.Key;
                AddButton(fpMain, item.Text, () => actions.ExecuteAction(key, ""));
            }

            // Each dialog is modal with this page as owner, and is disposed by using once it
            // closes.
            AddButton(fpMain, "Firmware Update...", () => { using (var frm = new frmFirmware(_platform)) frm.ShowDialog(this); });
            AddButton(fpMain, "G27 Control Map...", () => { using (var frm = new frmG27(_platform)) frm.ShowDialog(this); });
        }

        void AddButton(FlowLayoutPanel panel, string text, Action click)
        {
            Button button = new Button();
            button.Text = text;
            button.Width = 200;
            button.Click += (s, e) => click();
            panel.Controls.Add(button);
        }
    }
}
