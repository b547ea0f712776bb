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
            this.column0 = new System.Windows.Forms.ColumnHeader();
            this.column1 = new System.Windows.Forms.ColumnHeader();
            this.column2 = new System.Windows.Forms.ColumnHeader();
            this.column3 = new System.Windows.Forms.ColumnHeader();
            this.column4 = new System.Windows.Forms.ColumnHeader();
            this.column5 = new System.Windows.Forms.ColumnHeader();
            this.column6 = new System.Windows.Forms.ColumnHeader();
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
            this.column0,
            this.column1,
            this.column2,
            this.column3,
            this.column4,
            this.column5,
            this.column6});
            this.listSessions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listSessions.FullRowSelect = true;
            this.listSessions.Name = "listSessions";
            this.listSessions.TabIndex = 1;
            this.listSessions.UseCompatibleStateImageBehavior = false;
            this.listSessions.View = System.Windows.Forms.View.Details;
            // 
            // column0
            // 
            this.column0.Text = "Start";
            this.column0.Width = 130;
            // 
            // column1
            // 
            this.column1.Text = "Duration";
            this.column1.Width = 80;
            // 
            // column2
            // 
            this.column2.Text = "Respawns";
            this.column2.Width = 70;
            // 
            // column3
            // 
            this.column3.Text = "Crashes";
            this.column3.Width = 60;
            // 
            // column4
            // 
            this.column4.Text = "Syncs";
            this.column4.Width = 50;
            // 
            // column5
            // 
            this.column5.Text = "Distance";
            this.column5.Width = 70;
            // 
            // column6
            // 
            this.column6.Text = "Temperature";
            this.column6.Width = 80;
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
        private System.Windows.Forms.ColumnHeader column0;
        private System.Windows.Forms.ColumnHeader column1;
        private System.Windows.Forms.ColumnHeader column2;
        private System.Windows.Forms.ColumnHeader column3;
        private System.Windows.Forms.ColumnHeader column4;
        private System.Windows.Forms.ColumnHeader column5;
        private System.Windows.Forms.ColumnHeader column6;
        private System.Windows.Forms.Timer timerGUI;
    }
}
