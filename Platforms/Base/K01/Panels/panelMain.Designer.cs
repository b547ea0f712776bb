namespace Platforms.Base.K01.Panels
{
    partial class panelMain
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
            this.labelState = new System.Windows.Forms.Label();
            this.labelLock = new System.Windows.Forms.Label();
            this.buttonMotionOn = new System.Windows.Forms.Button();
            this.buttonMotionOff = new System.Windows.Forms.Button();
            this.labelFaults = new System.Windows.Forms.Label();
            this.listFaults = new System.Windows.Forms.ListBox();
            this.buttonClearFaults = new System.Windows.Forms.Button();
            this.labelTimeoutTitle = new System.Windows.Forms.Label();
            this.numericTimeout = new System.Windows.Forms.NumericUpDown();
            this.buttonTimeout = new System.Windows.Forms.Button();
            this.labelTimeout = new System.Windows.Forms.Label();
            this.timerGUI = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.numericTimeout)).BeginInit();
            this.SuspendLayout();
            // 
            // labelState
            // 
            this.labelState.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelState.Location = new System.Drawing.Point(10, 8);
            this.labelState.Name = "labelState";
            this.labelState.Size = new System.Drawing.Size(250, 26);
            this.labelState.TabIndex = 0;
            this.labelState.Text = "State";
            // 
            // labelLock
            // 
            this.labelLock.ForeColor = System.Drawing.Color.Firebrick;
            this.labelLock.Location = new System.Drawing.Point(10, 36);
            this.labelLock.Name = "labelLock";
            this.labelLock.Size = new System.Drawing.Size(250, 30);
            this.labelLock.TabIndex = 1;
            // 
            // buttonMotionOn
            // 
            this.buttonMotionOn.Location = new System.Drawing.Point(10, 70);
            this.buttonMotionOn.Name = "buttonMotionOn";
            this.buttonMotionOn.Size = new System.Drawing.Size(110, 40);
            this.buttonMotionOn.TabIndex = 2;
            this.buttonMotionOn.Text = "Motion On";
            this.buttonMotionOn.UseVisualStyleBackColor = true;
            this.buttonMotionOn.Click += new System.EventHandler(this.buttonMotionOn_Click);
            // 
            // buttonMotionOff
            // 
            this.buttonMotionOff.Location = new System.Drawing.Point(130, 70);
            this.buttonMotionOff.Name = "buttonMotionOff";
            this.buttonMotionOff.Size = new System.Drawing.Size(110, 40);
            this.buttonMotionOff.TabIndex = 3;
            this.buttonMotionOff.Text = "Motion Off";
            this.buttonMotionOff.UseVisualStyleBackColor = true;
            this.buttonMotionOff.Click += new System.EventHandler(this.buttonMotionOff_Click);
            // 
            // labelFaults
            // 
            this.labelFaults.AutoSize = true;
            this.labelFaults.Location = new System.Drawing.Point(270, 8);
            this.labelFaults.Name = "labelFaults";
            this.labelFaults.Size = new System.Drawing.Size(37, 13);
            this.labelFaults.TabIndex = 4;
            this.labelFaults.Text = "Faults";
            // 
            // listFaults
            // 
            this.listFaults.IntegralHeight = false;
            this.listFaults.Location = new System.Drawing.Point(270, 26);
            this.listFaults.Name = "listFaults";
            this.listFaults.Size = new System.Drawing.Size(220, 84);
            this.listFaults.TabIndex = 5;
            // 
            // buttonClearFaults
            // 
            this.buttonClearFaults.Location = new System.Drawing.Point(270, 114);
            this.buttonClearFaults.Name = "buttonClearFaults";
            this.buttonClearFaults.Size = new System.Drawing.Size(100, 26);
            this.buttonClearFaults.TabIndex = 6;
            this.buttonClearFaults.Text = "Clear Faults";
            this.buttonClearFaults.UseVisualStyleBackColor = true;
            this.buttonClearFaults.Click += new System.EventHandler(this.buttonClearFaults_Click);
            // 
            // labelTimeoutTitle
            // 
            this.labelTimeoutTitle.AutoSize = true;
            this.labelTimeoutTitle.Location = new System.Drawing.Point(505, 8);
            this.labelTimeoutTitle.Name = "labelTimeoutTitle";
            this.labelTimeoutTitle.Size = new System.Drawing.Size(120, 13);
            this.labelTimeoutTitle.TabIndex = 7;
            this.labelTimeoutTitle.Text = "Motion Timeout (minutes)";
            // 
            // numericTimeout
            // 
            this.numericTimeout.DecimalPlaces = 1;
            this.numericTimeout.Location = new System.Drawing.Point(505, 28);
            this.numericTimeout.Maximum = new decimal(new int[] { 600, 0, 0, 0 });
            this.numericTimeout.Name = "numericTimeout";
            this.numericTimeout.Size = new System.Drawing.Size(70, 20);
            this.numericTimeout.TabIndex = 8;
            // 
            // buttonTimeout
            // 
            this.buttonTimeout.Location = new System.Drawing.Point(581, 25);
            this.buttonTimeout.Name = "buttonTimeout";
            this.buttonTimeout.Size = new System.Drawing.Size(50, 26);
            this.buttonTimeout.TabIndex = 9;
            this.buttonTimeout.Text = "Set";
            this.buttonTimeout.UseVisualStyleBackColor = true;
            this.buttonTimeout.Click += new System.EventHandler(this.buttonTimeout_Click);
            // 
            // labelTimeout
            // 
            this.labelTimeout.Location = new System.Drawing.Point(505, 56);
            this.labelTimeout.Name = "labelTimeout";
            this.labelTimeout.Size = new System.Drawing.Size(200, 30);
            this.labelTimeout.TabIndex = 10;
            // 
            // timerGUI
            // 
            this.timerGUI.Enabled = true;
            this.timerGUI.Interval = 250;
            this.timerGUI.Tick += new System.EventHandler(this.timerGUI_Tick);
            // 
            // panelMain
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.labelTimeout);
            this.Controls.Add(this.buttonTimeout);
            this.Controls.Add(this.numericTimeout);
            this.Controls.Add(this.labelTimeoutTitle);
            this.Controls.Add(this.buttonClearFaults);
            this.Controls.Add(this.listFaults);
            this.Controls.Add(this.labelFaults);
            this.Controls.Add(this.buttonMotionOff);
            this.Controls.Add(this.buttonMotionOn);
            this.Controls.Add(this.labelLock);
            this.Controls.Add(this.labelState);
            this.Name = "panelMain";
            this.Size = new System.Drawing.Size(760, 150);
            ((System.ComponentModel.ISupportInitialize)(this.numericTimeout)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelState;
        private System.Windows.Forms.Label labelLock;
        private System.Windows.Forms.Button buttonMotionOn;
        private System.Windows.Forms.Button buttonMotionOff;
        private System.Windows.Forms.Label labelFaults;
        private System.Windows.Forms.ListBox listFaults;
        private System.Windows.Forms.Button buttonClearFaults;
        private System.Windows.Forms.Label labelTimeoutTitle;
        private System.Windows.Forms.NumericUpDown numericTimeout;
        private System.Windows.Forms.Button buttonTimeout;
        private System.Windows.Forms.Label labelTimeout;
        private System.Windows.Forms.Timer timerGUI;
    }
}
