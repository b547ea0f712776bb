namespace PlatformCommon.Pages
{
    partial class pageDebugCommon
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
            this.listPerformance = new System.Windows.Forms.ListView();
            this.columnName = new System.Windows.Forms.ColumnHeader();
            this.columnLast = new System.Windows.Forms.ColumnHeader();
            this.columnAverage = new System.Windows.Forms.ColumnHeader();
            this.columnMax = new System.Windows.Forms.ColumnHeader();
            this.listLog = new System.Windows.Forms.ListBox();
            this.timerGUI = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // listPerformance
            // 
            this.listPerformance.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnName,
            this.columnLast,
            this.columnAverage,
            this.columnMax});
            this.listPerformance.Dock = System.Windows.Forms.DockStyle.Top;
            this.listPerformance.FullRowSelect = true;
            this.listPerformance.Name = "listPerformance";
            this.listPerformance.Size = new System.Drawing.Size(537, 120);
            this.listPerformance.TabIndex = 0;
            this.listPerformance.UseCompatibleStateImageBehavior = false;
            this.listPerformance.View = System.Windows.Forms.View.Details;
            // 
            // columnName
            // 
            this.columnName.Text = "Task";
            this.columnName.Width = 160;
            // 
            // columnLast
            // 
            this.columnLast.Text = "Last (ms)";
            this.columnLast.Width = 90;
            // 
            // columnAverage
            // 
            this.columnAverage.Text = "Average (ms)";
            this.columnAverage.Width = 90;
            // 
            // columnMax
            // 
            this.columnMax.Text = "Max (ms)";
            this.columnMax.Width = 90;
            // 
            // listLog
            // 
            this.listLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listLog.IntegralHeight = false;
            this.listLog.Name = "listLog";
            this.listLog.TabIndex = 1;
            // 
            // timerGUI
            // 
            this.timerGUI.Enabled = true;
            this.timerGUI.Interval = 500;
            this.timerGUI.Tick += new System.EventHandler(this.timerGUI_Tick);
            // 
            // pageDebugCommon
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.listLog);
            this.Controls.Add(this.listPerformance);
            this.Name = "pageDebugCommon";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.Size = new System.Drawing.Size(557, 431);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ListView listPerformance;
        private System.Windows.Forms.ColumnHeader columnName;
        private System.Windows.Forms.ColumnHeader columnLast;
        private System.Windows.Forms.ColumnHeader columnAverage;
        private System.Windows.Forms.ColumnHeader columnMax;
        private System.Windows.Forms.ListBox listLog;
        private System.Windows.Forms.Timer timerGUI;
    }
}
