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
            this.columnServoName = new System.Windows.Forms.ColumnHeader();
            this.columnServoPosition = new System.Windows.Forms.ColumnHeader();
            this.columnServoTarget = new System.Windows.Forms.ColumnHeader();
            this.columnServoVelocity = new System.Windows.Forms.ColumnHeader();
            this.columnServoError = new System.Windows.Forms.ColumnHeader();
            this.columnServoTemp = new System.Windows.Forms.ColumnHeader();
            this.columnServoIIt = new System.Windows.Forms.ColumnHeader();
            this.columnServoStatus = new System.Windows.Forms.ColumnHeader();
            this.columnServoFault = new System.Windows.Forms.ColumnHeader();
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
            this.columnServoName,
            this.columnServoPosition,
            this.columnServoTarget,
            this.columnServoVelocity,
            this.columnServoError,
            this.columnServoTemp,
            this.columnServoIIt,
            this.columnServoStatus,
            this.columnServoFault});
            this.listServo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.listServo.FullRowSelect = true;
            this.listServo.Name = "listServo";
            this.listServo.Size = new System.Drawing.Size(537, 100);
            this.listServo.TabIndex = 1;
            this.listServo.UseCompatibleStateImageBehavior = false;
            this.listServo.View = System.Windows.Forms.View.Details;
            // 
            // columnServoName
            // 
            this.columnServoName.Text = "Servo";
            this.columnServoName.Width = 80;
            // 
            // columnServoPosition
            // 
            this.columnServoPosition.Text = "Position";
            this.columnServoPosition.Width = 70;
            // 
            // columnServoTarget
            // 
            this.columnServoTarget.Text = "Target";
            this.columnServoTarget.Width = 70;
            // 
            // columnServoVelocity
            // 
            this.columnServoVelocity.Text = "Velocity";
            this.columnServoVelocity.Width = 70;
            // 
            // columnServoError
            // 
            this.columnServoError.Text = "Fol. Error";
            this.columnServoError.Width = 60;
            // 
            // columnServoTemp
            // 
            this.columnServoTemp.Text = "Temp";
            this.columnServoTemp.Width = 50;
            // 
            // columnServoIIt
            // 
            this.columnServoIIt.Text = "IIt";
            this.columnServoIIt.Width = 50;
            // 
            // columnServoStatus
            // 
            this.columnServoStatus.Text = "Status";
            this.columnServoStatus.Width = 60;
            // 
            // columnServoFault
            // 
            this.columnServoFault.Text = "Fault";
            this.columnServoFault.Width = 50;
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
        private System.Windows.Forms.ColumnHeader columnServoName;
        private System.Windows.Forms.ColumnHeader columnServoPosition;
        private System.Windows.Forms.ColumnHeader columnServoTarget;
        private System.Windows.Forms.ColumnHeader columnServoVelocity;
        private System.Windows.Forms.ColumnHeader columnServoError;
        private System.Windows.Forms.ColumnHeader columnServoTemp;
        private System.Windows.Forms.ColumnHeader columnServoIIt;
        private System.Windows.Forms.ColumnHeader columnServoStatus;
        private System.Windows.Forms.ColumnHeader columnServoFault;
        private System.Windows.Forms.Timer timerGUI;
    }
}
