using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.Interface;

namespace Platforms.Base.K01.Pages
{
    /// <summary>
    /// The motion sessions of this run (SessionManager), newest last; the active one updates live.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class pageSession : UserControl
    {
        IPlatform _platform;
        SessionManager session;

        public pageSession(IPlatform platform)
        {
            _platform = platform;
            session = (SessionManager)platform.GetObject("Session");
            InitializeComponent();
            UpdateList();

            Utilities.FixChildControls(this);
        }

        private void timerGUI_Tick(object sender, EventArgs e)
        {
            if (Visible)
                UpdateList();
        }

        void UpdateList()
        {
            List<SessionItem> items = session.Items;
            listSessions.BeginUpdate();
            while (listSessions.Items.Count > items.Count)
                listSessions.Items.RemoveAt(listSessions.Items.Count - 1);
            for (int i = 0; i < items.Count; i++)
            {
                SessionItem item = items[i];
                string[] values = { item.Start, item.Duration, item.Respawns, item.Crashes, item.Syncs, item.Distance, item.Temperature };
                if (i == listSessions.Items.Count)
                    listSessions.Items.Add(new ListViewItem(values));
                else
                    for (int j = 0; j < values.Length; j++)
                        listSessions.Items[i].SubItems[j].Text = values[j];
            }
            listSessions.EndUpdate();
        }
    }
}
