namespace Platforms.Base.K01.Forms
{
    partial class frmRotationCalibrate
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
            this.labelInstructions = new System.Windows.Forms.Label();
            this.labelPosition = new System.Windows.Forms.Label();
            this.buttonCalibrate = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.timerGUI = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // labelInstructions
            // 
            this.labelInstructions.Location = new System.Drawing.Point(12, 12);
            this.labelInstructions.Name = "labelInstructions";
            this.labelInstructions.Size = new System.Drawing.Size(360, 48);
            this.labelInstructions.TabIndex = 0;
            this.labelInstructions.Text = "Turn the seat by hand until it faces its start heading, then press Calibrate.";
            // 
            // labelPosition
            // 
            this.labelPosition.AutoSize = true;
            this.labelPosition.Location = new System.Drawing.Point(12, 66);
            this.labelPosition.Name = "labelPosition";
            this.labelPosition.Size = new System.Drawing.Size(50, 13);
            this.labelPosition.TabIndex = 1;
            this.labelPosition.Text = "Rotation";
            // 
            // buttonCalibrate
            // 
            this.buttonCalibrate.Location = new System.Drawing.Point(196, 96);
            this.buttonCalibrate.Name = "buttonCalibrate";
            this.buttonCalibrate.Size = new System.Drawing.Size(85, 26);
            this.buttonCalibrate.TabIndex = 2;
            this.buttonCalibrate.Text = "Calibrate";
            this.buttonCalibrate.UseVisualStyleBackColor = true;
            this.buttonCalibrate.Click += new System.EventHandler(this.buttonCalibrate_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(287, 96);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(85, 26);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // timerGUI
            // 
            this.timerGUI.Enabled = true;
            this.timerGUI.Interval = 250;
            this.timerGUI.Tick += new System.EventHandler(this.timerGUI_Tick);
            // 
            // frmRotationCalibrate
            // 
            this.AcceptButton = this.buttonCalibrate;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(384, 134);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonCalibrate);
            this.Controls.Add(this.labelPosition);
            this.Controls.Add(this.labelInstructions);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmRotationCalibrate";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Rotation Calibration";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmRotationCalibrate_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelInstructions;
        private System.Windows.Forms.Label labelPosition;
        private System.Windows.Forms.Button buttonCalibrate;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Timer timerGUI;
    }
}
