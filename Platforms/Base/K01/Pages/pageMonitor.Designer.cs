namespace Platforms.Base.K01.Pages
{
    partial class pageMonitor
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
            this.listValues = new System.Windows.Forms.ListView();
            this.columnName = new System.Windows.Forms.ColumnHeader();
            this.columnValue = new System.Windows.Forms.ColumnHeader();
            this.listServo = new System.Windows.Forms.ListView();
            this.columnServo0 = new System.Windows.Forms.ColumnHeader();
            this.columnServo1 = new System.Windows.Forms.ColumnHeader();
            this.columnServo2 = new System.Windows.Forms.ColumnHeader();
            this.columnServo3 = new System.Windows.Forms.ColumnHeader();
            this.columnServo4 = new System.Windows.Forms.ColumnHeader();
            this.columnServo5 = new System.Windows.Forms.ColumnHeader();
            this.columnServo6 = new System.Windows.Forms.ColumnHeader();
            this.columnServo7 = new System.Windows.Forms.ColumnHeader();
            this.columnServo8 = new System.Windows.Forms.ColumnHeader();
            this.timerGUI = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // listValues
            // 
            this.listValues.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnName,
            this.columnValue});
            this.listValues.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listValues.FullRowSelect = true;
            this.listValues.Name = "listValues";
            this.listValues.TabIndex = 0;
            this.listValues.UseCompatibleStateImageBehavior = false;
            this.listValues.View = System.Windows.Forms.View.Details;
            // 
            // columnName
            // 
            this.columnName.Text = "Value";
            this.columnName.Width = 260;
            // 
            // columnValue
            // 
            this.columnValue.Text = "";
            this.columnValue.Width = 240;
            // 
            // listServo
            // 
            this.listServo.Columns.AddRange(this.columnsServo = new System.Windows.Forms.ColumnHeader[] {
            this.columnServo0,
            this.columnServo1,
            this.columnServo2,
            this.columnServo3,
            this.columnServo4,
            this.columnServo5,
            this.columnServo6,
            this.columnServo7,
            this.columnServo8});
            this.listServo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.listServo.FullRowSelect = true;
            this.listServo.Name = "listServo";
            this.listServo.Size = new System.Drawing.Size(537, 100);
            this.listServo.TabIndex = 1;
            this.listServo.UseCompatibleStateImageBehavior = false;
            this.listServo.View = System.Windows.Forms.View.Details;
            // 
            // columnServo0
            // 
            this.columnServo0.Text = "Servo";
            this.columnServo0.Width = 80;
            // 
            // columnServo1
            // 
            this.columnServo1.Text = "Position";
            this.columnServo1.Width = 70;
            // 
            // columnServo2
            // 
            this.columnServo2.Text = "Target";
            this.columnServo2.Width = 70;
            // 
            // columnServo3
            // 
            this.columnServo3.Text = "Velocity";
            this.columnServo3.Width = 70;
            // 
            // columnServo4
            // 
            this.columnServo4.Text = "Fol. Error";
            this.columnServo4.Width = 60;
            // 
            // columnServo5
            // 
            this.columnServo5.Text = "Temp";
            this.columnServo5.Width = 50;
            // 
            // columnServo6
            // 
            this.columnServo6.Text = "IIt";
            this.columnServo6.Width = 50;
            // 
            // columnServo7
            // 
            this.columnServo7.Text = "Status";
            this.columnServo7.Width = 60;
            // 
            // columnServo8
            // 
            this.columnServo8.Text = "Fault";
            this.columnServo8.Width = 50;
            // 
            // timerGUI
            // 
            this.timerGUI.Enabled = true;
            this.timerGUI.Interval = 250;
            this.timerGUI.Tick += new System.EventHandler(this.timerGUI_Tick);
            // 
            // pageMonitor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.listValues);
            this.Controls.Add(this.listServo);
            this.Name = "pageMonitor";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.Size = new System.Drawing.Size(557, 431);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ListView listValues;
        private System.Windows.Forms.ColumnHeader columnName;
        private System.Windows.Forms.ColumnHeader columnValue;
        private System.Windows.Forms.ListView listServo;
        private System.Windows.Forms.ColumnHeader[] columnsServo;
        private System.Windows.Forms.ColumnHeader columnServo0;
        private System.Windows.Forms.ColumnHeader columnServo1;
        private System.Windows.Forms.ColumnHeader columnServo2;
        private System.Windows.Forms.ColumnHeader columnServo3;
        private System.Windows.Forms.ColumnHeader columnServo4;
        private System.Windows.Forms.ColumnHeader columnServo5;
        private System.Windows.Forms.ColumnHeader columnServo6;
        private System.Windows.Forms.ColumnHeader columnServo7;
        private System.Windows.Forms.ColumnHeader columnServo8;
        private System.Windows.Forms.Timer timerGUI;
    }
}
