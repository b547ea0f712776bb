namespace Platforms.Base.K01.Pages
{
    partial class pageSession
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelDescription = new System.Windows.Forms.Label();
            this.listSessions = new System.Windows.Forms.ListView();
            this.columnStart = new System.Windows.Forms.ColumnHeader();
            this.columnDuration = new System.Windows.Forms.ColumnHeader();
            this.columnRespawns = new System.Windows.Forms.ColumnHeader();
            this.columnCrashes = new System.Windows.Forms.ColumnHeader();
            this.columnSyncs = new System.Windows.Forms.ColumnHeader();
            this.columnDistance = new System.Windows.Forms.ColumnHeader();
            this.columnTemperature = new System.Windows.Forms.ColumnHeader();
            this.timerGUI = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // labelDescription
            // 
            this.labelDescription.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(537, 40);
            this.labelDescription.TabIndex = 0;
            this.labelDescription.Text = "Sessions";
            this.labelDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // listSessions
            // 
            this.listSessions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnStart,
            this.columnDuration,
            this.columnRespawns,
            this.columnCrashes,
            this.columnSyncs,
            this.columnDistance,
            this.columnTemperature});
            this.listSessions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listSessions.FullRowSelect = true;
            this.listSessions.Name = "listSessions";
            this.listSessions.TabIndex = 1;
            this.listSessions.UseCompatibleStateImageBehavior = false;
            this.listSessions.View = System.Windows.Forms.View.Details;
            // 
            // columnStart
            // 
            this.columnStart.Text = "Start";
            this.columnStart.Width = 130;
            // 
            // columnDuration
            // 
            this.columnDuration.Text = "Duration";
            this.columnDuration.Width = 80;
            // 
            // columnRespawns
            // 
            this.columnRespawns.Text = "Respawns";
            this.columnRespawns.Width = 70;
            // 
            // columnCrashes
            // 
            this.columnCrashes.Text = "Crashes";
            this.columnCrashes.Width = 60;
            // 
            // columnSyncs
            // 
            this.columnSyncs.Text = "Syncs";
            this.columnSyncs.Width = 50;
            // 
            // columnDistance
            // 
            this.columnDistance.Text = "Distance";
            this.columnDistance.Width = 70;
            // 
            // columnTemperature
            // 
            this.columnTemperature.Text = "Temperature";
            this.columnTemperature.Width = 80;
            // 
            // timerGUI
            // 
            this.timerGUI.Enabled = true;
            this.timerGUI.Interval = 1000;
            this.timerGUI.Tick += new System.EventHandler(this.timerGUI_Tick);
            // 
            // pageSession
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.listSessions);
            this.Controls.Add(this.labelDescription);
            this.Name = "pageSession";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.Size = new System.Drawing.Size(557, 431);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.ListView listSessions;
        private System.Windows.Forms.ColumnHeader columnStart;
        private System.Windows.Forms.ColumnHeader columnDuration;
        private System.Windows.Forms.ColumnHeader columnRespawns;
        private System.Windows.Forms.ColumnHeader columnCrashes;
        private System.Windows.Forms.ColumnHeader columnSyncs;
        private System.Windows.Forms.ColumnHeader columnDistance;
        private System.Windows.Forms.ColumnHeader columnTemperature;
        private System.Windows.Forms.Timer timerGUI;
    }
}
