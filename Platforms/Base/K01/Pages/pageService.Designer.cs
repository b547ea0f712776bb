namespace Platforms.Base.K01.Pages
{
    partial class pageService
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
            this.labelState = new System.Windows.Forms.Label();
            this.buttonCalibrate = new System.Windows.Forms.Button();
            this.buttonSettle = new System.Windows.Forms.Button();
            this.buttonForcePark = new System.Windows.Forms.Button();
            this.buttonFreeRotate = new System.Windows.Forms.Button();
            this.buttonRebootAll = new System.Windows.Forms.Button();
            this.buttonFanRelay = new System.Windows.Forms.Button();
            this.labelFanRelay = new System.Windows.Forms.Label();
            this.labelCalibration = new System.Windows.Forms.Label();
            this.timerGUI = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // labelDescription
            // 
            this.labelDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDescription.Location = new System.Drawing.Point(13, 0);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(368, 40);
            this.labelDescription.TabIndex = 0;
            this.labelDescription.Text = "Service";
            this.labelDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelState
            // 
            this.labelState.AutoSize = true;
            this.labelState.Location = new System.Drawing.Point(13, 50);
            this.labelState.Name = "labelState";
            this.labelState.Size = new System.Drawing.Size(35, 13);
            this.labelState.TabIndex = 1;
            this.labelState.Text = "State";
            // 
            // buttonCalibrate
            // 
            this.buttonCalibrate.Location = new System.Drawing.Point(13, 70);
            this.buttonCalibrate.Name = "buttonCalibrate";
            this.buttonCalibrate.Size = new System.Drawing.Size(140, 26);
            this.buttonCalibrate.TabIndex = 2;
            this.buttonCalibrate.Tag = "calibrate";
            this.buttonCalibrate.Text = "Calibrate";
            this.buttonCalibrate.UseVisualStyleBackColor = true;
            this.buttonCalibrate.Click += new System.EventHandler(this.buttonAction_Click);
            // 
            // buttonSettle
            // 
            this.buttonSettle.Location = new System.Drawing.Point(13, 100);
            this.buttonSettle.Name = "buttonSettle";
            this.buttonSettle.Size = new System.Drawing.Size(140, 26);
            this.buttonSettle.TabIndex = 3;
            this.buttonSettle.Tag = "settle";
            this.buttonSettle.Text = "Settle";
            this.buttonSettle.UseVisualStyleBackColor = true;
            this.buttonSettle.Click += new System.EventHandler(this.buttonAction_Click);
            // 
            // buttonForcePark
            // 
            this.buttonForcePark.Location = new System.Drawing.Point(13, 130);
            this.buttonForcePark.Name = "buttonForcePark";
            this.buttonForcePark.Size = new System.Drawing.Size(140, 26);
            this.buttonForcePark.TabIndex = 4;
            this.buttonForcePark.Tag = "forcepark";
            this.buttonForcePark.Text = "Force Park";
            this.buttonForcePark.UseVisualStyleBackColor = true;
            this.buttonForcePark.Click += new System.EventHandler(this.buttonAction_Click);
            // 
            // buttonFreeRotate
            // 
            this.buttonFreeRotate.Location = new System.Drawing.Point(160, 70);
            this.buttonFreeRotate.Name = "buttonFreeRotate";
            this.buttonFreeRotate.Size = new System.Drawing.Size(140, 26);
            this.buttonFreeRotate.TabIndex = 5;
            this.buttonFreeRotate.Tag = "freerotate";
            this.buttonFreeRotate.Text = "Free Rotate";
            this.buttonFreeRotate.UseVisualStyleBackColor = true;
            this.buttonFreeRotate.Click += new System.EventHandler(this.buttonAction_Click);
            // 
            // buttonRebootAll
            // 
            this.buttonRebootAll.Location = new System.Drawing.Point(160, 100);
            this.buttonRebootAll.Name = "buttonRebootAll";
            this.buttonRebootAll.Size = new System.Drawing.Size(140, 26);
            this.buttonRebootAll.TabIndex = 6;
            this.buttonRebootAll.Tag = "rebootall";
            this.buttonRebootAll.Text = "Reboot All Drives";
            this.buttonRebootAll.UseVisualStyleBackColor = true;
            this.buttonRebootAll.Click += new System.EventHandler(this.buttonAction_Click);
            // 
            // buttonFanRelay
            // 
            this.buttonFanRelay.Location = new System.Drawing.Point(160, 130);
            this.buttonFanRelay.Name = "buttonFanRelay";
            this.buttonFanRelay.Size = new System.Drawing.Size(140, 26);
            this.buttonFanRelay.TabIndex = 7;
            this.buttonFanRelay.Tag = "togglefanrelay";
            this.buttonFanRelay.Text = "Toggle Fan Relay";
            this.buttonFanRelay.UseVisualStyleBackColor = true;
            this.buttonFanRelay.Click += new System.EventHandler(this.buttonAction_Click);
            // 
            // labelFanRelay
            // 
            this.labelFanRelay.AutoSize = true;
            this.labelFanRelay.Location = new System.Drawing.Point(160, 162);
            this.labelFanRelay.Name = "labelFanRelay";
            this.labelFanRelay.Size = new System.Drawing.Size(60, 13);
            this.labelFanRelay.TabIndex = 8;
            this.labelFanRelay.Text = "Fan Relay";
            // 
            // labelCalibration
            // 
            this.labelCalibration.Location = new System.Drawing.Point(320, 70);
            this.labelCalibration.Name = "labelCalibration";
            this.labelCalibration.Size = new System.Drawing.Size(320, 70);
            this.labelCalibration.TabIndex = 9;
            // 
            // timerGUI
            // 
            this.timerGUI.Enabled = true;
            this.timerGUI.Interval = 250;
            this.timerGUI.Tick += new System.EventHandler(this.timerGUI_Tick);
            // 
            // pageService
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoScroll = true;
            this.Controls.Add(this.labelCalibration);
            this.Controls.Add(this.labelFanRelay);
            this.Controls.Add(this.buttonCalibrate);
            this.Controls.Add(this.buttonSettle);
            this.Controls.Add(this.buttonForcePark);
            this.Controls.Add(this.buttonFreeRotate);
            this.Controls.Add(this.buttonRebootAll);
            this.Controls.Add(this.buttonFanRelay);
            this.Controls.Add(this.labelState);
            this.Controls.Add(this.labelDescription);
            this.Name = "pageService";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.Size = new System.Drawing.Size(557, 431);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.Label labelState;
        private System.Windows.Forms.Button buttonCalibrate;
        private System.Windows.Forms.Button buttonSettle;
        private System.Windows.Forms.Button buttonForcePark;
        private System.Windows.Forms.Button buttonFreeRotate;
        private System.Windows.Forms.Button buttonRebootAll;
        private System.Windows.Forms.Button buttonFanRelay;
        private System.Windows.Forms.Label labelFanRelay;
        private System.Windows.Forms.Label labelCalibration;
        private System.Windows.Forms.Timer timerGUI;
    }
}
