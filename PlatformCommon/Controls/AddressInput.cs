/*
 * A fixed-size modal dialog with a host box and a port spinner limited to 1–65535. OK and Cancel
 * close it through their DialogResult, and Enter and Esc trigger them. The caller reads Address
 * after it closes.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PlatformCommon.Controls
{
    /// <summary>
    /// Asks for a network address as "host:port".
    /// </summary>
    public class AddressInput : Form
    {
        readonly TextBox host = new TextBox { Text = "127.0.0.1", Location = new Point(12, 30), Size = new Size(180, 20) };
        readonly NumericUpDown port = new NumericUpDown { Minimum = 1, Maximum = 65535, Value = 3000, Location = new Point(200, 30), Size = new Size(80, 20) };

        public AddressInput()
        {
            Text = "Address";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(292, 96);
            Controls.Add(new Label { Text = "Address", Location = new Point(12, 10), AutoSize = true });
            Controls.Add(new Label { Text = "Port", Location = new Point(200, 10), AutoSize = true });
            Controls.Add(host);
            Controls.Add(port);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(124, 62), Size = new Size(76, 25) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(204, 62), Size = new Size(76, 25) };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>The address entered, "host:port".</summary>
        public string Address
        {
            get { return host.Text.Trim() + ":" + port.Value; }
        }
    }
}
