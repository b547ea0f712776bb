namespace Platforms.Base.K01.Pages
{
    partial class pageConnection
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(pageConnection));
            this.buttonConnect = new System.Windows.Forms.Button();
            this.pictureStatus = new System.Windows.Forms.PictureBox();
            this.timerGUI = new System.Windows.Forms.Timer(this.components);
            this.labelDescription = new System.Windows.Forms.Label();
            this.checkAutoConnect = new System.Windows.Forms.CheckBox();
            this.labelOptions = new System.Windows.Forms.Label();
            this.buttonDisconnect = new System.Windows.Forms.Button();
            this.labelStatus = new System.Windows.Forms.Label();
            this.checkAutoReconnect = new System.Windows.Forms.CheckBox();
            this.checkAutoRotationCalibration = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureStatus)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonConnect
            // 
            this.buttonConnect.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.buttonConnect.Image = ((System.Drawing.Image)(resources.GetObject("buttonConnect.Image")));
            this.buttonConnect.Location = new System.Drawing.Point(13, 54);
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.Size = new System.Drawing.Size(78, 26);
            this.buttonConnect.TabIndex = 2;
            this.buttonConnect.Text = "Connect";
            this.buttonConnect.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonConnect.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonConnect.UseVisualStyleBackColor = true;
            this.buttonConnect.Click += new System.EventHandler(this.buttonConnect_Click);
            // 
            // pictureStatus
            // 
            this.pictureStatus.Location = new System.Drawing.Point(211, 60);
            this.pictureStatus.Name = "pictureStatus";
            this.pictureStatus.Size = new System.Drawing.Size(20, 20);
            this.pictureStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureStatus.TabIndex = 6;
            this.pictureStatus.TabStop = false;
            // 
            // timerGUI
            // 
            this.timerGUI.Enabled = true;
            this.timerGUI.Tick += new System.EventHandler(this.timerGUI_Tick);
            // 
            // labelDescription
            // 
            this.labelDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDescription.Location = new System.Drawing.Point(13, 0);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(368, 40);
            this.labelDescription.TabIndex = 8;
            this.labelDescription.Tag = ".";
            this.labelDescription.Text = "Platform Connection";
            this.labelDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // checkAutoConnect
            // 
            this.checkAutoConnect.AutoSize = true;
            this.checkAutoConnect.Location = new System.Drawing.Point(13, 99);
            this.checkAutoConnect.Name = "checkAutoConnect";
            this.checkAutoConnect.Size = new System.Drawing.Size(133, 17);
            this.checkAutoConnect.TabIndex = 17;
            this.checkAutoConnect.Text = "Auto Connect on Load";
            this.checkAutoConnect.UseVisualStyleBackColor = true;
            this.checkAutoConnect.CheckedChanged += new System.EventHandler(this.checkAutoConnect_CheckedChanged);
            // 
            // labelOptions
            // 
            this.labelOptions.AutoSize = true;
            this.labelOptions.Location = new System.Drawing.Point(10, 83);
            this.labelOptions.Name = "labelOptions";
            this.labelOptions.Size = new System.Drawing.Size(43, 13);
            this.labelOptions.TabIndex = 18;
            this.labelOptions.Text = "Options";
            // 
            // buttonDisconnect
            // 
            this.buttonDisconnect.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.buttonDisconnect.Image = ((System.Drawing.Image)(resources.GetObject("buttonDisconnect.Image")));
            this.buttonDisconnect.Location = new System.Drawing.Point(97, 54);
            this.buttonDisconnect.Name = "buttonDisconnect";
            this.buttonDisconnect.Size = new System.Drawing.Size(98, 26);
            this.buttonDisconnect.TabIndex = 19;
            this.buttonDisconnect.Text = "Disconnect";
            this.buttonDisconnect.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonDisconnect.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonDisconnect.UseVisualStyleBackColor = true;
            this.buttonDisconnect.Click += new System.EventHandler(this.buttonDisconnect_Click);
            // 
            // labelStatus
            // 
            this.labelStatus.AutoSize = true;
            this.labelStatus.Location = new System.Drawing.Point(203, 44);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(37, 13);
            this.labelStatus.TabIndex = 20;
            this.labelStatus.Text = "Status";
            // 
            // checkAutoReconnect
            // 
            this.checkAutoReconnect.AutoSize = true;
            this.checkAutoReconnect.Location = new System.Drawing.Point(13, 122);
            this.checkAutoReconnect.Name = "checkAutoReconnect";
            this.checkAutoReconnect.Size = new System.Drawing.Size(160, 17);
            this.checkAutoReconnect.TabIndex = 21;
            this.checkAutoReconnect.Text = "Auto Reconnect on Timeout";
            this.checkAutoReconnect.UseVisualStyleBackColor = true;
            this.checkAutoReconnect.CheckedChanged += new System.EventHandler(this.checkAutoReconnect_CheckedChanged);
            // 
            // checkAutoRotationCalibration
            // 
            this.checkAutoRotationCalibration.AutoSize = true;
            this.checkAutoRotationCalibration.Location = new System.Drawing.Point(13, 145);
            this.checkAutoRotationCalibration.Name = "checkAutoRotationCalibration";
            this.checkAutoRotationCalibration.Size = new System.Drawing.Size(201, 17);
            this.checkAutoRotationCalibration.TabIndex = 22;
            this.checkAutoRotationCalibration.Text = "Auto Rotation Calibration on Connect";
            this.checkAutoRotationCalibration.UseVisualStyleBackColor = true;
            this.checkAutoRotationCalibration.CheckedChanged += new System.EventHandler(this.checkAutoRotationCalibration_CheckedChanged);
            // 
            // pageConnection
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.checkAutoRotationCalibration);
            this.Controls.Add(this.checkAutoReconnect);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.buttonDisconnect);
            this.Controls.Add(this.labelOptions);
            this.Controls.Add(this.checkAutoConnect);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.pictureStatus);
            this.Controls.Add(this.buttonConnect);
            this.Name = "pageConnection";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.Size = new System.Drawing.Size(557, 431);
            this.Load += new System.EventHandler(this.pageConnection_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureStatus)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button buttonConnect;
        private System.Windows.Forms.PictureBox pictureStatus;
        private System.Windows.Forms.Timer timerGUI;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.CheckBox checkAutoConnect;
        private System.Windows.Forms.Label labelOptions;
        private System.Windows.Forms.Button buttonDisconnect;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.CheckBox checkAutoReconnect;
        private System.Windows.Forms.CheckBox checkAutoRotationCalibration;
    }
}
