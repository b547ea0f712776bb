using System;
using PlatformCommon.Remote;

namespace ForceControl
{
    public partial class MainForm
    {
        /// <summary>
        /// When RemoteEnabled, the remote server listens on RemotePort under RemoteName, passing the
        /// platform's prompts to the connected remotes.
        /// </summary>
        partial void InitRemote()
        {
            if (!Program.Settings.GetBool(ForceControlSettings.RemoteEnabled))
                return;
            try
            {
                RemoteServerManager.Start(Program.Settings.GetString(ForceControlSettings.RemoteName), Program.Settings.GetInt(ForceControlSettings.RemotePort));
            }
            catch (Exception e)
            {
                statusLabel.Text = "Remote server: " + e.Message;
            }
        }

        partial void CloseRemote()
        {
            RemoteServerManager.Stop();
        }
    }
}
