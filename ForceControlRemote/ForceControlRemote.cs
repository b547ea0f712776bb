/*
 * Loads this remote's settings, including a stored host list, and passes those hosts to
 * RemoteHostManager on start. On stop it copies the manager's current hosts back into settings and
 * saves the file. Start must run first, since Stop does nothing while Settings is null.
 */
using PlatformCommon;
using PlatformCommon.Remote;
using System.Drawing;
using System.Linq;


namespace ForceControlRemote
{
    public enum ForceControlRemoteSettings
    {
        [Setting(true)]
        [Description("This remote AUTO RESTARTS everything. If you make changes to settings, you need to restart from the / menu.")]
        RestartInfo,
        HostItems,

    }


    public static class ForceControlRemote
    {
        public static SettingsManager Settings;
        public const int NOTIFY_DELAY = 1000;

        public static void Start()
        {
            Settings = new SettingsManager();
            if (Settings != null)
            {
                Settings.GenerateAttributes(typeof(ForceControlRemoteSettings));
                Settings.GenerateDefaultSettings();
                // The host array and Rectangle types are registered before LoadFromFile reads the
                // stored values.
                Settings.AddExtraType(typeof(RemoteHostItem[]));
                Settings.AddExtraType(typeof(Rectangle));
                Settings.LoadFromFile("", "ForceControlRemote");
                Settings.VerifySettings();

                // When no hosts are stored, the manager is started with null rather than an empty
                // list.
                RemoteHostItem[] hosts = (RemoteHostItem[])Settings.GetValue(ForceControlRemoteSettings.HostItems);
                if (hosts != null)
                    RemoteHostManager.Start(hosts.ToList());
                else
                    RemoteHostManager.Start(null);
            }
        }

        public static void Stop()
        {
            if (Settings != null)
            {
                // If the manager has no host list, the HostItems value loaded at start is saved
                // unchanged.
                if (RemoteHostManager.Hosts != null)
                    Settings.SetValue(ForceControlRemoteSettings.HostItems,
                        RemoteHostManager.Hosts.ToArray(), false);

                Settings.SaveToFile(string.Empty, "ForceControlRemote");
            }
        }


    }
}
