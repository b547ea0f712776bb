/*
 * Builds the game module part of the main window and keeps it in step with ModuleManager. It shows
 * a list of the modules, the selected one's description, an options group with that module's
 * options control and notification, and a Telemetry window opened from the View menu. Selection
 * runs in a loop: a pick in the list goes to ModuleManager.Select, and ModuleManager's
 * ModuleChanged event comes back through Module_Changed to ShowModule, which redraws from
 * ModuleManager.Telemetry. InitModules starts the manager and CloseModules saves the Telemetry
 * window and stops it, so CloseModules must come after InitModules.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.Controls;
using PlatformCommon.Interface;

namespace ForceControl
{
    public partial class MainForm
    {
        GroupBox moduleGroup, moduleOptionsGroup;
        ListBox moduleList;
        TextBox moduleDescription;
        Notification moduleNotification;
        Control moduleOptions;
        ToolStripMenuItem menuTelemetry;
        PageWindow telemetryWindow;
        /// <summary>
        /// True only while ShowModule sets the list's selection itself, so the SelectedIndexChanged
        /// handler doesn't pass that change back to ModuleManager.Select and start the loop again.
        /// </summary>
        bool moduleListUpdating;

        /// <summary>
        /// The game modules: their list (left), the selected one's description, notification and
        /// options (right), the Telemetry window (View menu); ModuleManager runs them.
        /// </summary>
        partial void InitModules()
        {
            // The list is added before the description, so it sits in front and is docked last:
            // the description takes the bottom 110 pixels and the list fills what is left.
            moduleList = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            moduleDescription = new TextBox { Dock = DockStyle.Bottom, Height = 110, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            moduleGroup = new GroupBox { Text = "Game", Dock = DockStyle.Top, Height = 300 };
            moduleGroup.Controls.Add(moduleList);
            moduleGroup.Controls.Add(moduleDescription);
            splitNavigation.Panel1.Controls.Add(moduleGroup);

            moduleNotification = new Notification { Dock = DockStyle.Top, AutoSize = true };
            moduleOptionsGroup = new GroupBox { Text = "Game Options", Dock = DockStyle.Top, Height = 60, Visible = false };
            moduleOptionsGroup.Controls.Add(moduleNotification);
            splitPages.Panel1.Controls.Add(moduleOptionsGroup);
            // After every part has added its controls, the module areas take their strips first.
            Load += (s, e) =>
            {
                moduleGroup.SendToBack();
                moduleOptionsGroup.SendToBack();
            };

            menuTelemetry = new ToolStripMenuItem("&Telemetry", null, (s, e) => ShowTelemetryWindow());
            menuView.DropDownItems.Add(menuTelemetry);

            ModuleManager.ModuleChanged += Module_Changed;
            // Reading Handle creates the form's window handle if it doesn't exist yet, which
            // BeginInvoke in Module_Changed needs. The handler is attached before Start, and
            // ShowModule below shows the current state either way.
            ModuleManager.Start(Handle);
            moduleList.Items.AddRange(ModuleManager.Modules.Select(m => new ModuleItem { Module = m }).ToArray());
            moduleList.SelectedIndexChanged += (s, e) =>
            {
                // The type test also skips a cleared selection, where SelectedItem is null.
                if (!moduleListUpdating && moduleList.SelectedItem is ModuleItem item)
                    ModuleManager.Select(item.Module.Key);
            };
            ShowModule();
            // Reopening waits for Shown so the window gets a visible owner.
            if (PageWindow.WasOpen(PageWindowType.Telemetry))
                Shown += (s, e) => ShowTelemetryWindow();
        }

        partial void CloseModules()
        {
            // Saves the window's state before the manager stops. Unhooking before Stop means no
            // change is handled after it.
            if (telemetryWindow != null && !telemetryWindow.IsDisposed)
                telemetryWindow.SaveState(true);
            ModuleManager.ModuleChanged -= Module_Changed;
            ModuleManager.Stop();
        }

        void Module_Changed(IModule module)
        {
            // The module argument isn't used, because ShowModule reads ModuleManager.Telemetry
            // itself. BeginInvoke queues the call on the UI thread without waiting for it.
            if (InvokeRequired)
                BeginInvoke(new Action(ShowModule));
            else
                ShowModule();
        }

        /// <summary>Shows the selected module in the list with its description and options.</summary>
        void ShowModule()
        {
            IModule module = ModuleManager.Telemetry;
            moduleListUpdating = true;
            moduleList.SelectedItem = moduleList.Items.Cast<ModuleItem>().FirstOrDefault(i => i.Module == module);
            moduleListUpdating = false;
            moduleDescription.Text = module?.Description;
            // The previous module's options and notification are dropped before asking again, so a
            // failing GetObject leaves the group empty instead of stale.
            if (moduleOptions != null)
                moduleOptionsGroup.Controls.Remove(moduleOptions);
            moduleOptions = null;
            moduleNotification.Item = null;
            try
            {
                moduleOptions = module?.GetObject("OPTIONS") as Control;
                moduleNotification.Item = module?.GetObject("NOTIFICATION") as NotificationItem;
            }
            catch (Exception e)
            {
                // Reached only with a module, since with null both calls give null without calling
                // anything. If NOTIFICATION throws after OPTIONS succeeded, the options are still
                // shown.
                statusLabel.Text = module.Name + ": " + e.Message;
            }
            if (moduleOptions != null)
            {
                moduleOptions.Dock = DockStyle.Top;
                moduleOptionsGroup.Controls.Add(moduleOptions);
                // Options come to the front and are docked after the notification, so the
                // notification stays at the top of the group and the options sit below it.
                moduleOptions.BringToFront();
            }
            moduleOptionsGroup.Text = module == null ? "Game Options" : module.Name + " Options";
            // For example, options 40 high and a visible notification 30 high give 40 + 30 + 24 =
            // 94. With neither, the group is hidden anyway.
            moduleOptionsGroup.Height = (moduleOptions?.Height ?? 0) + (moduleNotification.Visible ? moduleNotification.Height : 0) + 24;
            moduleOptionsGroup.Visible = moduleOptions != null || moduleNotification.Visible;
        }

        /// <summary>A module as the list shows it (the modules are internal classes).</summary>
        class ModuleItem
        {
            public IModule Module;
            public override string ToString() { return Module.Name; }
        }

        /// <summary>
        /// The Telemetry window: the values of the selected module's Info, refreshed while open.
        /// </summary>
        void ShowTelemetryWindow()
        {
            if (telemetryWindow != null && !telemetryWindow.IsDisposed)
            {
                telemetryWindow.Activate();
                return;
            }
            ListView values = new ListView { View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.Nonclickable };
            values.Columns.Add("Name", 150);
            values.Columns.Add("Value", 150);
            // One row per TelemetryInfo.Values property in the same order, so row i always shows
            // Values[i] in the tick handler.
            foreach (PropertyInfo property in TelemetryInfo.Values)
                values.Items.Add(property.Name).SubItems.Add("");
            telemetryWindow = new PageWindow(PageWindowType.Telemetry, "Telemetry", values);
            // A Forms timer ticks on the UI thread every 100 ms, so the handler may set control
            // text directly.
            Timer refresh = new Timer { Interval = 100, Enabled = true };
            refresh.Tick += (s, e) =>
            {
                IModule module = ModuleManager.Telemetry;
                TelemetryInfo info = module?.Info;
                telemetryWindow.Text = "Telemetry" + (module == null ? "" : " - " + module.Name);
                for (int i = 0; i < TelemetryInfo.Values.Length; i++)
                {
                    object value = info == null ? null : TelemetryInfo.Values[i].GetValue(info);
                    // With no module or Info, every value is shown empty. A double shows four
                    // decimals, so 1.23456 becomes 1.2346; a boxed float doesn't match double and
                    // goes through Convert.ToString.
                    values.Items[i].SubItems[1].Text = value is double d ? d.ToString("0.0000") : Convert.ToString(value);
                }
            };
            // Disposing the timer stops it with the window; the next ShowTelemetryWindow makes a
            // fresh one.
            telemetryWindow.FormClosed += (s, e) => refresh.Dispose();
            telemetryWindow.Show(this);
        }
    }
}
