/*
 * Shows every remote host RemoteHostManager holds in a list view and lets the user add and remove
 * hosts. The view is redrawn from RemoteHostManager.Hosts on a 500 ms timer and after each add or
 * remove, reusing its rows by position. Each row's Tag carries its RemoteHostItem, so Remove can
 * hand it back to the manager.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PlatformCommon.Controls;
using PlatformCommon.Remote;

namespace ForceControlRemote
{
    /// <summary>
    /// The hosts with their connection state and current message; Add and Remove change the list,
    /// which is saved on close.
    /// </summary>
    public class RemoteForm : Form
    {
        readonly ListView hosts = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
        readonly Timer refresh = new Timer { Interval = 500 };

        public RemoteForm()
        {
            Text = "ForceControl Remote";
            ClientSize = new Size(720, 300);
            hosts.Columns.Add("Host", 140);
            hosts.Columns.Add("State", 110);
            hosts.Columns.Add("Name", 120);
            hosts.Columns.Add("Message", 340);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            Button add = new Button { Text = "Add..." };
            Button remove = new Button { Text = "Remove" };
            add.Click += Add_Click;
            remove.Click += (s, e) =>
            {
                // Tag was set by RefreshHosts to the host shown in that row.
                foreach (ListViewItem item in hosts.SelectedItems)
                    RemoteHostManager.Remove((RemoteHostItem)item.Tag);
                RefreshHosts();
            };
            buttons.Controls.Add(add);
            buttons.Controls.Add(remove);
            Controls.Add(hosts);
            Controls.Add(buttons);
            refresh.Tick += (s, e) => RefreshHosts();
            refresh.Start();
            FormClosed += (s, e) => ForceControlRemote.Stop();
            RefreshHosts();
        }

        void Add_Click(object sender, EventArgs e)
        {
            using (AddressInput input = new AddressInput())
            {
                if (input.ShowDialog(this) != DialogResult.OK)
                    return;
                // The address is split at its last colon, so "host:9000" gives Address "host" and
                // Port 9000.
                int colon = input.Address.LastIndexOf(':');
                RemoteHostManager.Add(new RemoteHostItem { Address = input.Address.Substring(0, colon), Port = int.Parse(input.Address.Substring(colon + 1)) });
            }
            RefreshHosts();
        }

        void RefreshHosts()
        {
            // Rows are matched to hosts by index: surplus rows go from the end, missing ones are
            // added blank, then every row is rewritten and its Tag set to the host now at that
            // position.
            var list = RemoteHostManager.Hosts.ToList();
            while (hosts.Items.Count > list.Count)
                hosts.Items.RemoveAt(hosts.Items.Count - 1);
            while (hosts.Items.Count < list.Count)
                hosts.Items.Add(new ListViewItem(new[] { "", "", "", "" }));
            for (int i = 0; i < list.Count; i++)
            {
                RemoteHostItem host = list[i];
                ListViewItem item = hosts.Items[i];
                item.Tag = host;
                SetText(item, 0, host.Address + ":" + host.Port);
                SetText(item, 1, host.IsConnected ? "Connected" : "Not connected");
                SetText(item, 2, host.HostName);
                // While not connected, the reason is shown in place of a message.
                SetText(item, 3, host.IsConnected ? host.Message : host.LastError);
            }
        }

        /// <summary>
        /// Writes only when the text changes, so the 500 ms refresh doesn't repaint unchanged
        /// cells; null is shown as an empty cell.
        /// </summary>
        static void SetText(ListViewItem item, int column, string text)
        {
            if (item.SubItems[column].Text != (text ?? ""))
                item.SubItems[column].Text = text ?? "";
        }
    }
}
