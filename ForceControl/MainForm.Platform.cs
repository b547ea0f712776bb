using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.Interface;

namespace ForceControl
{
    /// <summary>
    /// The platform in the main window: chosen (and remembered) among every concrete IPlatform
    /// class of the program, initialised and polled on its own thread, its panels and pages shown,
    /// its actions in the Platform menu, and closed to the end of its close sequence on exit.
    /// </summary>
    public partial class MainForm
    {
        IPlatform platform;
        InitCloseManager platformInitClose;
        Thread pollThread;
        Thread cueingThread;
        volatile bool polling;
        bool platformClosed;
        ToolStripMenuItem menuPlatform;
        TabControl tabPages;

        /// <summary>
        /// Every concrete platform class of the loaded assemblies (interfaces asked first: see
        /// ModuleManager.IsModuleClass).
        /// </summary>
        public static List<Type> FindPlatformTypes()
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => t.GetInterfaces().Contains(typeof(IPlatform)) && t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .OrderBy(t => t.FullName).ToList();
        }

        /// <summary>
        /// The name a platform is kept under (its settings folder Platforms/&lt;Name&gt;): the last
        /// part of its class's namespace, e.g. BraviLia.
        /// </summary>
        public static string PlatformName(Type type)
        {
            return type.Namespace == null ? type.Name : type.Namespace.Split('.').Last();
        }

        partial void InitPlatform()
        {
            menuPlatform = new ToolStripMenuItem("&Platform");
            menuPlatform.DropDownItems.Add("&Choose Platform...", null, (s, e) => ChoosePlatform());
            menuStrip.Items.Add(menuPlatform);
            Shown += (s, e) => StartPlatform();
        }

        /// <summary>
        /// The platform chosen last (by LastPlatform and LastPlatformType/Base/Variant), or the one
        /// the user chooses now.
        /// </summary>
        void StartPlatform()
        {
            var settings = Program.Settings;
            IPlatform last = FindPlatformTypes().Select(t => (IPlatform)Activator.CreateInstance(t)).FirstOrDefault(p =>
                PlatformName(p.GetType()) == settings.GetString(ForceControlSettings.LastPlatform)
                && p.Description.Type == settings.GetString(ForceControlSettings.LastPlatformType)
                && p.Description.Base == settings.GetString(ForceControlSettings.LastPlatformBase)
                && p.Description.Variant == settings.GetString(ForceControlSettings.LastPlatformVariant));
            if (last == null)
                last = ShowPlatformChooser();
            if (last != null)
                RunPlatform(last);
        }

        IPlatform ShowPlatformChooser()
        {
            List<IPlatform> platforms = FindPlatformTypes().Select(t => (IPlatform)Activator.CreateInstance(t)).ToList();
            using (var form = new Form { Text = "Choose Platform", Width = 520, Height = 340, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false })
            {
                var list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
                foreach (IPlatform p in platforms)
                    list.Items.Add(PlatformName(p.GetType()) + ": " + p.Description.Variant + " - " + p.Description.Description);
                if (list.Items.Count > 0)
                    list.SelectedIndex = 0;
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                list.DoubleClick += (s, e) => form.DialogResult = DialogResult.OK;
                form.Controls.Add(list);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (form.ShowDialog(this) != DialogResult.OK || list.SelectedIndex < 0)
                    return null;
                return platforms[list.SelectedIndex];
            }
        }

        /// <summary>
        /// Remembers the choice; another platform than the running one starts on the next start.
        /// </summary>
        void ChoosePlatform()
        {
            IPlatform chosen = ShowPlatformChooser();
            if (chosen == null)
                return;
            RememberPlatform(chosen);
            if (platform == null)
                RunPlatform(chosen);
            else if (chosen.GetType() != platform.GetType())
                MessageBox.Show(this, PlatformName(chosen.GetType()) + " starts the next time ForceControl starts.", "Platform");
        }

        static void RememberPlatform(IPlatform p)
        {
            var settings = Program.Settings;
            settings.SetValue(ForceControlSettings.LastPlatform, PlatformName(p.GetType()), false);
            settings.SetValue(ForceControlSettings.LastPlatformType, p.Description.Type, false);
            settings.SetValue(ForceControlSettings.LastPlatformBase, p.Description.Base, false);
            settings.SetValue(ForceControlSettings.LastPlatformVariant, p.Description.Variant, false);
            Program.SaveSettings();
        }

        /// <summary>
        /// Names the platform, raises its InitRequest and polls it; the UI follows once its init
        /// completes.
        /// </summary>
        void RunPlatform(IPlatform p)
        {
            platform = p;
            RememberPlatform(p);
            p.Name = PlatformName(p.GetType());
            p.MainWindowHandle = Handle;
            Text = "ForceControl - " + p.Description.Variant;
            var log = p.GetObject("Log") as LogManager;
            if (log != null)
                log.LogAdded += item => Utilities.ThreadSafe(this, () => ShowLogLine(item));
            platformInitClose = (InitCloseManager)p.GetObject("InitClose");
            platformInitClose.InitComplete += () => Utilities.ThreadSafe(this, ShowPlatform);
            platformInitClose.CloseComplete += () => Utilities.ThreadSafe(this, EndPlatform);
            platformInitClose.Init();
            polling = true;
            pollThread = new Thread(() => PollLoop(p.Poll, p.PollRate)) { IsBackground = true, Name = "Platform", Priority = p.PollPriority };
            pollThread.Start();
        }

        ToolStripStatusLabel statusError;
        ToolStripStatusLabel statusState;

        /// <summary>
        /// The status bar: the platform's last log line, its last error (in red, until it
        /// connects) and its state and connection.
        /// </summary>
        void ShowLogLine(LogItem item)
        {
            if (statusError == null)
            {
                statusLabel.Spring = true;
                statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                statusError = new ToolStripStatusLabel { ForeColor = System.Drawing.Color.Red };
                statusState = new ToolStripStatusLabel();
                statusStrip.Items.Add(statusError);
                statusStrip.Items.Add(statusState);
            }
            if (item.Type != LogType.Debug)
                statusLabel.Text = item.Message;
            if (item.Type == LogType.Error)
                statusError.Text = item.Time.ToString("HH:mm:ss ") + item.Message;
            else if (platform.IsConnected)
                statusError.Text = "";
            statusState.Text = platform.GetObject("StateString") + (platform.IsConnected ? ", connected" : ", not connected");
        }

        void PollLoop(Action poll, int rateMs)
        {
            while (polling)
            {
                try
                {
                    poll();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Platform: " + e);
                }
                Thread.Sleep(rateMs);
            }
        }

        /// <summary>
        /// Shows the platform's tree and control panels and its pages, and fills the Platform menu
        /// with its actions; starts the cueing thread where its configuration asks for one.
        /// </summary>
        void ShowPlatform()
        {
            if (platformInitClose.InitResult != InitCloseResult.OK)
                return;
            var configuration = platform.GetObject("Configuration") as ConfigurationManager;
            MethodInfo tick = platform.GetType().GetMethod("TickCueing");
            if (configuration != null && configuration.UseCueingThread && tick != null)
            {
                cueingThread = new Thread(() => PollLoop(() => tick.Invoke(platform, null), platform.PollRate)) { IsBackground = true, Name = "Cueing", Priority = platform.PollPriority };
                cueingThread.Start();
            }

            AddPanel(platform.TreePanel, splitNavigation.Panel1);
            AddPanel(platform.ControlPanel, splitPages.Panel2);
            tabPages = new TabControl { Dock = DockStyle.Fill };
            var pages = platform.GetObject("Page") as PageManager;
            if (pages != null)
                foreach (PageItem item in pages.Items)
                {
                    var tab = new TabPage(item.Text) { Name = item.Key };
                    if (AddPanel(item.PageType, tab))
                        tabPages.TabPages.Add(tab);
                }
            splitPages.Panel1.Controls.Add(tabPages);
            tabPages.BringToFront();

            var actions = platform.GetObject("Action") as ActionManager;
            if (actions != null)
            {
                menuPlatform.DropDownItems.Add(new ToolStripSeparator());
                foreach (var category in actions.Items.GroupBy(a => a.Category))
                {
                    var menu = new ToolStripMenuItem(category.Key.Substring(0, 1).ToUpper() + category.Key.Substring(1)) { Name = "menuActions_" + category.Key };
                    foreach (ActionItem action in category)
                    {
                        menu.DropDownItems.Add(new ToolStripMenuItem(action.Text + (action.HasArgs ? "..." : ""), null, (s, e) => RunAction(actions, action)) { Name = "menuAction_" + action.Key });
                    }
                    menuPlatform.DropDownItems.Add(menu);
                }
            }
        }

        /// <summary>
        /// Creates a page or panel type with the platform; a type that cannot be built is left out.
        /// </summary>
        bool AddPanel(Type type, Control parent)
        {
            if (type == null)
                return false;
            try
            {
                var control = (Control)Activator.CreateInstance(type, platform);
                if (control is Form form)
                {
                    form.Dispose();
                    return false;
                }
                control.Dock = DockStyle.Fill;
                parent.Controls.Add(control);
                // In front, so it fills what the strips docked beside it leave.
                control.BringToFront();
                return true;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Platform: " + type.Name + ": " + (e.InnerException ?? e).Message);
                return false;
            }
        }

        /// <summary>
        /// Runs a platform action, asking for its argument where it takes one.
        /// </summary>
        void RunAction(ActionManager actions, ActionItem action)
        {
            string args = "";
            if (action.HasArgs)
            {
                using (var form = new Form { Text = action.Text, Width = 360, Height = 110, StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.FixedDialog })
                {
                    var text = new TextBox { Dock = DockStyle.Top };
                    var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                    form.Controls.Add(text);
                    form.Controls.Add(ok);
                    form.AcceptButton = ok;
                    if (form.ShowDialog(this) != DialogResult.OK)
                        return;
                    args = text.Text;
                }
            }
            actions.QueueAction(action.Key, args, platform.GetObject("Log") as LogManager);
        }

        /// <summary>
        /// The first close request starts the platform's close sequence and keeps the window open
        /// until it completes; then the window closes.
        /// </summary>
        partial void ClosePlatform(FormClosingEventArgs e)
        {
            if (platform == null || platformClosed)
                return;
            e.Cancel = true;
            UseWaitCursor = true;
            statusLabel.Text = "Closing platform...";
            platformInitClose.Close();
        }

        void EndPlatform()
        {
            polling = false;
            platformClosed = true;
            Close();
        }
    }
}
