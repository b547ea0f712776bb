using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PlatformCommon.Controls
{
    /// <summary>
    /// A message box with an icon, a title, a heading, a text and up to two buttons (an empty
    /// button text hides the button). The first button answers OK, the second Cancel.
    /// </summary>
    public class BetterDialog : Form
    {
        static readonly List<BetterDialog> shown = new List<BetterDialog>();

        public BetterDialog(string title, string heading, string text, string button1, string button2, Image icon)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 150);
            Controls.Add(new PictureBox { Image = icon, Location = new Point(12, 12), Size = new Size(32, 32), SizeMode = PictureBoxSizeMode.CenterImage });
            // Without a text the heading takes its room too, so a heading of several lines shows whole.
            Controls.Add(new Label { Text = heading, Font = new Font(Font, FontStyle.Bold), Location = new Point(56, 12), Size = new Size(352, string.IsNullOrEmpty(text) ? 94 : 20) });
            Controls.Add(new Label { Text = text, Location = new Point(56, 36), Size = new Size(352, 70) });
            AddButton(button2, DialogResult.Cancel, 332);
            AddButton(button1, DialogResult.OK, 250);
        }

        void AddButton(string text, DialogResult result, int x)
        {
            if (string.IsNullOrEmpty(text))
                return;
            Button button = new Button { Text = text, DialogResult = result, Location = new Point(x, 115), Size = new Size(76, 25) };
            // A dialog shown without waiting is not closed by the button's DialogResult.
            button.Click += (s, e) =>
            {
                if (!Modal)
                    Close();
            };
            Controls.Add(button);
            AcceptButton = button;
        }

        public static DialogResult ShowDialog(IWin32Window owner, string title, string heading, string text, string button1, string button2, Image icon)
        {
            using (BetterDialog dialog = new BetterDialog(title, heading, text, button1, button2, icon))
                return dialog.ShowDialog(owner);
        }

        /// <summary>
        /// Shows the dialog without waiting, over the window of owner (on its thread); Callback runs
        /// on the first button, optionalCancel on the second. DismissMessage closes it.
        /// </summary>
        public static void Show(IntPtr owner, string title, string heading, string text, string button1, string button2, Action Callback, Action optionalCancel, Image Icon)
        {
            Control window = Control.FromHandle(owner);
            Action show = () =>
            {
                BetterDialog dialog = new BetterDialog(title, heading, text, button1, button2, Icon);
                dialog.FormClosed += (s, e) =>
                {
                    lock (shown)
                        shown.Remove(dialog);
                    if (dialog.DialogResult == DialogResult.OK)
                        Callback?.Invoke();
                    else if (dialog.DialogResult == DialogResult.Cancel)
                        optionalCancel?.Invoke();
                };
                lock (shown)
                    shown.Add(dialog);
                dialog.Show(window);
            };
            if (window != null && window.InvokeRequired)
                window.BeginInvoke(show);
            else
                show();
        }

        /// <summary>Closes the dialogs Show opened, running neither callback.</summary>
        public static void DismissMessage()
        {
            BetterDialog[] dialogs;
            lock (shown)
                dialogs = shown.ToArray();
            foreach (BetterDialog dialog in dialogs)
                dialog.BeginInvoke(new Action(() =>
                {
                    dialog.DialogResult = DialogResult.None;
                    dialog.Close();
                }));
        }
    }
}
