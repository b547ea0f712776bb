using System;
using System.Windows.Forms;

namespace PlatformCommon.Controls
{
    /// <summary>
    /// A module options page that shows the status text its telemetry reports through UpdateData
    /// (modules' Options derive from it).
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class StatusPanel : UserControl
    {
        private string data = string.Empty;
        /// <summary>Placed by a derived page that lays out controls of its own above it.</summary>
        protected Label labelStatus;

        public StatusPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called from the poll thread on every poll; the label changes only when the text does.
        /// </summary>
        public void UpdateData(string text)
        {
            if (text == data)
                return;
            data = text;
            if (IsHandleCreated)
                BeginInvoke(new Action(() => labelStatus.Text = data));
        }

        private void StatusPanel_Load(object sender, EventArgs e)
        {
            labelStatus.Text = data;
        }

        private void InitializeComponent()
        {
            this.labelStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelStatus
            // 
            this.labelStatus.AutoSize = true;
            this.labelStatus.Location = new System.Drawing.Point(3, 3);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(0, 13);
            this.labelStatus.TabIndex = 0;
            // 
            // StatusPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.labelStatus);
            this.Name = "Options";
            this.Size = new System.Drawing.Size(386, 248);
            this.Load += new System.EventHandler(this.StatusPanel_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
