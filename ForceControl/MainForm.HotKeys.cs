using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.Interface;

namespace ForceControl
{
    /// <summary>
    /// The hotkeys: while HotKeysEnabled, a key pressed in the main window or one of its pop-out
    /// windows that matches a hotkey runs its action through the platform's ActionManager. The
    /// host's hotkeys (ForceControlHotKey) keep their keys in the host settings under the member's
    /// name (a Keys value as text; none stored: the default); a profile's hotkey keeps them in its
    /// profile (Profiles.xml). The Input window (View menu) lists them and changes a binding.
    /// </summary>
    public partial class MainForm
    {
        PageWindow inputWindow;

        partial void InitHotKeys()
        {
            menuView.DropDownItems.Add(new ToolStripMenuItem("&Input", null, (s, e) => ShowInputWindow()));
            if (PageWindow.WasOpen(PageWindowType.Input))
                Shown += (s, e) => ShowInputWindow();
            // Runs after SaveLayout: the window is kept as open, then closes with the main window.
            FormClosing += (s, e) =>
            {
                if (!e.Cancel && inputWindow != null && !inputWindow.IsDisposed)
                {
                    inputWindow.SaveState(true);
                    Program.SaveSettings();
                }
            };
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return RunHotKey(keyData) || base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>Runs the hotkey of these keys on the running platform.</summary>
        internal bool RunHotKey(Keys keyData)
        {
            return RunHotKey(platform, keyData);
        }

        internal static HotKeyAttribute GetAttribute(ForceControlHotKey key)
        {
            return typeof(ForceControlHotKey).GetField(key.ToString()).GetCustomAttribute<HotKeyAttribute>();
        }

        /// <summary>The keys bound to a host hotkey: the stored ones, else its default.</summary>
        internal static Keys GetBinding(ForceControlHotKey key)
        {
            if (Enum.TryParse(Program.Settings.GetString(key), out Keys keys))
                return keys;
            HotKeyAttribute attribute = GetAttribute(key);
            return attribute.DefaultHotKey | attribute.DefaultModifierKey;
        }

        internal static void SetBinding(ForceControlHotKey key, Keys keys)
        {
            Program.Settings.SetValue(key, keys.ToString(), false);
            Program.SaveSettings();
        }

        /// <summary>
        /// The host's hotkeys, then the platform's profile hotkeys (in each HotKeyItem, HotKey is
        /// the key with its modifiers).
        /// </summary>
        internal static List<HotKeyItem> GetHotKeys(IPlatform p)
        {
            List<HotKeyItem> items = Enum.GetValues(typeof(ForceControlHotKey)).Cast<ForceControlHotKey>().Select(k =>
            {
                HotKeyAttribute attribute = GetAttribute(k);
                return new HotKeyItem { Name = attribute.Name, Category = attribute.Category, ActionKey = attribute.ActionKey, ActionArgs = "", HotKey = GetBinding(k) };
            }).ToList();
            if (p?.GetObject("Profile") is ProfileManager profiles)
                items.AddRange(profiles.HotKeys.Select(h => new HotKeyItem { Name = h.Name, Category = h.Category, ActionKey = h.ActionKey, ActionArgs = h.ActionArgs, HotKey = h.HotKey | h.ModifierKey }));
            return items;
        }

        /// <summary>
        /// While HotKeysEnabled, runs the action of the hotkey bound to these keys (on a pool thread,
        /// as the Platform menu does); false when none matches or the platform has no such action.
        /// </summary>
        internal static bool RunHotKey(IPlatform p, Keys keyData)
        {
            if (p == null || !Program.Settings.GetBool(ForceControlSettings.HotKeysEnabled))
                return false;
            HotKeyItem item = GetHotKeys(p).FirstOrDefault(h => (h.HotKey & Keys.KeyCode) != Keys.None && h.HotKey == keyData);
            var actions = p.GetObject("Action") as ActionManager;
            if (item == null || actions?.Get(item.ActionKey) == null)
                return false;
            actions.QueueAction(item.ActionKey, item.ActionArgs, p.GetObject("Log") as LogManager);
            return true;
        }

        static string KeysText(Keys keys)
        {
            return (keys & Keys.KeyCode) == Keys.None ? "" : new KeysConverter().ConvertToString(keys);
        }

        /// <summary>
        /// The Input window: the hotkeys with their keys and actions (an action the platform does
        /// not have shows "none"), the switch for HotKeysEnabled; a double-click asks for new keys.
        /// </summary>
        void ShowInputWindow()
        {
            if (inputWindow != null && !inputWindow.IsDisposed)
            {
                inputWindow.Activate();
                return;
            }
            var page = new Panel();
            var enabled = new CheckBox { Text = "Hotkeys enabled", Dock = DockStyle.Top, Checked = Program.Settings.GetBool(ForceControlSettings.HotKeysEnabled) };
            enabled.CheckedChanged += (s, e) =>
            {
                Program.Settings.SetValue(ForceControlSettings.HotKeysEnabled, enabled.Checked, false);
                Program.SaveSettings();
            };
            var list = new ListView { View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false, Dock = DockStyle.Fill };
            list.Columns.Add("Hotkey", 150);
            list.Columns.Add("Keys", 90);
            list.Columns.Add("Action", 100);
            var hint = new Label { Text = "Double-click a hotkey to change its keys.", Dock = DockStyle.Bottom, Height = 20 };
            page.Controls.Add(list);
            page.Controls.Add(enabled);
            page.Controls.Add(hint);

            Action fill = () =>
            {
                int selected = list.SelectedIndices.Count > 0 ? list.SelectedIndices[0] : -1;
                var profiles = platform?.GetObject("Profile") as ProfileManager;
                if (profiles != null)
                {
                    // Profiles added since the platform's set-up get their hotkey too.
                    profiles.AddDefaultProfilesForHotKey();
                    profiles.RegisterHotKeys(platform.Name);
                }
                var actions = platform?.GetObject("Action") as ActionManager;
                List<HotKeyItem> items = GetHotKeys(platform);
                list.BeginUpdate();
                list.Items.Clear();
                list.Groups.Clear();
                for (int i = 0; i < items.Count; i++)
                {
                    HotKeyItem item = items[i];
                    ListViewGroup group = list.Groups[item.Category] ?? list.Groups.Add(item.Category, item.Category);
                    var row = new ListViewItem(new[] { item.Name, KeysText(item.HotKey), actions?.Get(item.ActionKey) == null ? "none" : item.ActionKey }, group);
                    // A host hotkey's member, or the profile's own HotKeyItem.
                    row.Tag = i < Enum.GetValues(typeof(ForceControlHotKey)).Length ? (object)(ForceControlHotKey)i : profiles.HotKeys[i - Enum.GetValues(typeof(ForceControlHotKey)).Length];
                    list.Items.Add(row);
                }
                list.EndUpdate();
                if (selected >= 0 && selected < list.Items.Count)
                    list.Items[selected].Selected = true;
            };
            list.DoubleClick += (s, e) =>
            {
                if (list.SelectedItems.Count == 0)
                    return;
                ListViewItem row = list.SelectedItems[0];
                Keys? keys = AskKeys(row.Text);
                list.Focus();
                if (keys == null)
                    return;
                HotKeyItem taken = GetHotKeys(platform).FirstOrDefault(h => keys != Keys.None && h.HotKey == keys && h.Name != row.Text);
                if (taken != null)
                {
                    MessageBox.Show(inputWindow, KeysText(keys.Value) + " is already the hotkey of " + taken.Name + ".", "Input");
                    return;
                }
                if (row.Tag is ForceControlHotKey key)
                    SetBinding(key, keys.Value);
                else
                {
                    var item = (HotKeyItem)row.Tag;
                    item.HotKey = keys.Value & Keys.KeyCode;
                    item.ModifierKey = keys.Value & Keys.Modifiers;
                    ((ProfileManager)platform.GetObject("Profile")).SaveToFile(platform.Name);
                }
                fill();
            };
            fill();
            inputWindow = new PageWindow(PageWindowType.Input, "Input", page);
            inputWindow.Activated += (s, e) => fill();
            if (platformInitClose != null)
            {
                // Opened before the platform's init completes: the actions and profiles come then.
                InitCloseEventHandler refill = () => Utilities.ThreadSafe(this, () => fill());
                platformInitClose.InitComplete += refill;
                inputWindow.FormClosed += (s, e) => platformInitClose.InitComplete -= refill;
            }
            inputWindow.Show(this);
        }

        /// <summary>
        /// Asks for a key with its modifiers: Escape cancels, Delete unbinds (Keys.None).
        /// </summary>
        Keys? AskKeys(string name)
        {
            Keys? result = null;
            using (var form = new Form { Text = name, Width = 340, Height = 110, StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, KeyPreview = true, ShowInTaskbar = false })
            {
                form.Controls.Add(new Label { Text = "Press the new keys for " + name + ".\nEscape: cancel, Delete: no key.", Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
                form.KeyDown += (s, e) =>
                {
                    e.Handled = true;
                    if (e.KeyCode == Keys.ControlKey || e.KeyCode == Keys.ShiftKey || e.KeyCode == Keys.Menu)
                        return;
                    if (e.KeyCode != Keys.Escape)
                        result = e.KeyData == Keys.Delete ? Keys.None : e.KeyData;
                    form.Close();
                };
                form.ShowDialog(inputWindow);
            }
            return result;
        }
    }
}
