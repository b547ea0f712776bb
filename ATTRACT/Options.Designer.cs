namespace ATTRACT
{
    partial class Options
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.trackMagPitch = new System.Windows.Forms.TrackBar();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.trackFreqPitch = new System.Windows.Forms.TrackBar();
            this.checkBox4 = new System.Windows.Forms.CheckBox();
            this.checkBox5 = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.trackMagRoll = new System.Windows.Forms.TrackBar();
            this.trackFreqRoll = new System.Windows.Forms.TrackBar();
            this.trackMagHeave = new System.Windows.Forms.TrackBar();
            this.trackFreqHeave = new System.Windows.Forms.TrackBar();
            this.trackMagYaw = new System.Windows.Forms.TrackBar();
            this.trackFreqYaw = new System.Windows.Forms.TrackBar();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.button3 = new System.Windows.Forms.Button();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.trackPhaseYaw = new System.Windows.Forms.TrackBar();
            this.trackPhaseHeave = new System.Windows.Forms.TrackBar();
            this.trackPhaseRoll = new System.Windows.Forms.TrackBar();
            this.label3 = new System.Windows.Forms.Label();
            this.trackPhasePitch = new System.Windows.Forms.TrackBar();
            ((System.ComponentModel.ISupportInitialize)(this.trackMagPitch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackFreqPitch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackMagRoll)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackFreqRoll)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackMagHeave)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackFreqHeave)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackMagYaw)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackFreqYaw)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackPhaseYaw)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackPhaseHeave)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackPhaseRoll)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackPhasePitch)).BeginInit();
            this.SuspendLayout();
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(389, 151);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(88, 26);
            this.button2.TabIndex = 20;
            this.button2.Text = "Stop";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(389, 119);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(88, 26);
            this.button1.TabIndex = 19;
            this.button1.Text = "Play";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // checkBox2
            // 
            this.checkBox2.AutoSize = true;
            this.checkBox2.Checked = true;
            this.checkBox2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox2.Location = new System.Drawing.Point(3, 58);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(44, 17);
            this.checkBox2.TabIndex = 17;
            this.checkBox2.Text = "Roll";
            this.checkBox2.UseVisualStyleBackColor = true;
            this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
            // 
            // trackMagPitch
            // 
            this.trackMagPitch.Location = new System.Drawing.Point(273, 18);
            this.trackMagPitch.Maximum = 500;
            this.trackMagPitch.Minimum = 1;
            this.trackMagPitch.Name = "trackMagPitch";
            this.trackMagPitch.Size = new System.Drawing.Size(87, 45);
            this.trackMagPitch.TabIndex = 14;
            this.trackMagPitch.TickFrequency = 100;
            this.trackMagPitch.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackMagPitch.Value = 150;
            this.trackMagPitch.Scroll += new System.EventHandler(this.trackMagPitch_Scroll);
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Checked = true;
            this.checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox1.Location = new System.Drawing.Point(3, 21);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(50, 17);
            this.checkBox1.TabIndex = 13;
            this.checkBox1.Text = "Pitch";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // trackFreqPitch
            // 
            this.trackFreqPitch.Location = new System.Drawing.Point(87, 18);
            this.trackFreqPitch.Maximum = 40000;
            this.trackFreqPitch.Minimum = 500;
            this.trackFreqPitch.Name = "trackFreqPitch";
            this.trackFreqPitch.Size = new System.Drawing.Size(87, 45);
            this.trackFreqPitch.TabIndex = 12;
            this.trackFreqPitch.TickFrequency = 1000;
            this.trackFreqPitch.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackFreqPitch.Value = 12000;
            this.trackFreqPitch.Scroll += new System.EventHandler(this.trackFreqPitch_Scroll);
            // 
            // checkBox4
            // 
            this.checkBox4.AutoSize = true;
            this.checkBox4.Checked = true;
            this.checkBox4.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox4.Location = new System.Drawing.Point(3, 96);
            this.checkBox4.Name = "checkBox4";
            this.checkBox4.Size = new System.Drawing.Size(58, 17);
            this.checkBox4.TabIndex = 21;
            this.checkBox4.Text = "Heave";
            this.checkBox4.UseVisualStyleBackColor = true;
            this.checkBox4.CheckedChanged += new System.EventHandler(this.checkBox4_CheckedChanged);
            // 
            // checkBox5
            // 
            this.checkBox5.AutoSize = true;
            this.checkBox5.Checked = true;
            this.checkBox5.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox5.Location = new System.Drawing.Point(3, 132);
            this.checkBox5.Name = "checkBox5";
            this.checkBox5.Size = new System.Drawing.Size(47, 17);
            this.checkBox5.TabIndex = 22;
            this.checkBox5.Text = "Yaw";
            this.checkBox5.UseVisualStyleBackColor = true;
            this.checkBox5.CheckedChanged += new System.EventHandler(this.checkBox5_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(88, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(57, 13);
            this.label1.TabIndex = 23;
            this.label1.Text = "Frequency";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(270, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 13);
            this.label2.TabIndex = 24;
            this.label2.Text = "Magnitude";
            // 
            // trackMagRoll
            // 
            this.trackMagRoll.Location = new System.Drawing.Point(273, 55);
            this.trackMagRoll.Maximum = 500;
            this.trackMagRoll.Minimum = 1;
            this.trackMagRoll.Name = "trackMagRoll";
            this.trackMagRoll.Size = new System.Drawing.Size(87, 45);
            this.trackMagRoll.TabIndex = 28;
            this.trackMagRoll.TickFrequency = 100;
            this.trackMagRoll.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackMagRoll.Value = 150;
            this.trackMagRoll.Scroll += new System.EventHandler(this.trackMagRoll_Scroll);
            // 
            // trackFreqRoll
            // 
            this.trackFreqRoll.Location = new System.Drawing.Point(87, 55);
            this.trackFreqRoll.Maximum = 40000;
            this.trackFreqRoll.Minimum = 500;
            this.trackFreqRoll.Name = "trackFreqRoll";
            this.trackFreqRoll.Size = new System.Drawing.Size(87, 45);
            this.trackFreqRoll.TabIndex = 27;
            this.trackFreqRoll.TickFrequency = 1000;
            this.trackFreqRoll.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackFreqRoll.Value = 14000;
            this.trackFreqRoll.Scroll += new System.EventHandler(this.trackFreqRoll_Scroll);
            // 
            // trackMagHeave
            // 
            this.trackMagHeave.Location = new System.Drawing.Point(273, 93);
            this.trackMagHeave.Maximum = 500;
            this.trackMagHeave.Minimum = 1;
            this.trackMagHeave.Name = "trackMagHeave";
            this.trackMagHeave.Size = new System.Drawing.Size(87, 45);
            this.trackMagHeave.TabIndex = 31;
            this.trackMagHeave.TickFrequency = 100;
            this.trackMagHeave.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackMagHeave.Value = 200;
            this.trackMagHeave.Scroll += new System.EventHandler(this.trackMagHeave_Scroll);
            // 
            // trackFreqHeave
            // 
            this.trackFreqHeave.Location = new System.Drawing.Point(87, 93);
            this.trackFreqHeave.Maximum = 40000;
            this.trackFreqHeave.Minimum = 500;
            this.trackFreqHeave.Name = "trackFreqHeave";
            this.trackFreqHeave.Size = new System.Drawing.Size(87, 45);
            this.trackFreqHeave.TabIndex = 30;
            this.trackFreqHeave.TickFrequency = 1000;
            this.trackFreqHeave.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackFreqHeave.Value = 10000;
            this.trackFreqHeave.Scroll += new System.EventHandler(this.trackFreqHeave_Scroll);
            // 
            // trackMagYaw
            // 
            this.trackMagYaw.Location = new System.Drawing.Point(273, 129);
            this.trackMagYaw.Maximum = 1000;
            this.trackMagYaw.Minimum = 1;
            this.trackMagYaw.Name = "trackMagYaw";
            this.trackMagYaw.Size = new System.Drawing.Size(87, 45);
            this.trackMagYaw.TabIndex = 34;
            this.trackMagYaw.TickFrequency = 100;
            this.trackMagYaw.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackMagYaw.Value = 500;
            this.trackMagYaw.Scroll += new System.EventHandler(this.trackMagYaw_Scroll);
            // 
            // trackFreqYaw
            // 
            this.trackFreqYaw.Location = new System.Drawing.Point(87, 129);
            this.trackFreqYaw.Maximum = 40000;
            this.trackFreqYaw.Minimum = 500;
            this.trackFreqYaw.Name = "trackFreqYaw";
            this.trackFreqYaw.Size = new System.Drawing.Size(87, 45);
            this.trackFreqYaw.TabIndex = 33;
            this.trackFreqYaw.TickFrequency = 1000;
            this.trackFreqYaw.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackFreqYaw.Value = 10000;
            this.trackFreqYaw.Scroll += new System.EventHandler(this.trackFreqYaw_Scroll);
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Checked = true;
            this.radioButton1.Location = new System.Drawing.Point(389, 37);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(54, 17);
            this.radioButton1.TabIndex = 36;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "Wave";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(389, 60);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(74, 17);
            this.radioButton2.TabIndex = 37;
            this.radioButton2.TabStop = true;
            this.radioButton2.Text = "Sequence";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
            // 
            // radioButton3
            // 
            this.radioButton3.AutoSize = true;
            this.radioButton3.Location = new System.Drawing.Point(389, 83);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.Size = new System.Drawing.Size(47, 17);
            this.radioButton3.TabIndex = 38;
            this.radioButton3.TabStop = true;
            this.radioButton3.Text = "Both";
            this.radioButton3.UseVisualStyleBackColor = true;
            this.radioButton3.Visible = false;
            this.radioButton3.CheckedChanged += new System.EventHandler(this.radioButton3_CheckedChanged);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(389, 5);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(88, 26);
            this.button3.TabIndex = 39;
            this.button3.Text = "Reset";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // checkBox3
            // 
            this.checkBox3.AutoSize = true;
            this.checkBox3.Checked = true;
            this.checkBox3.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox3.Location = new System.Drawing.Point(3, 155);
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.Size = new System.Drawing.Size(79, 17);
            this.checkBox3.TabIndex = 40;
            this.checkBox3.Text = "Continuous";
            this.checkBox3.UseVisualStyleBackColor = true;
            this.checkBox3.CheckedChanged += new System.EventHandler(this.checkBox3_CheckedChanged);
            // 
            // trackPhaseYaw
            // 
            this.trackPhaseYaw.Location = new System.Drawing.Point(180, 129);
            this.trackPhaseYaw.Maximum = 500;
            this.trackPhaseYaw.Minimum = -500;
            this.trackPhaseYaw.Name = "trackPhaseYaw";
            this.trackPhaseYaw.Size = new System.Drawing.Size(87, 45);
            this.trackPhaseYaw.TabIndex = 45;
            this.trackPhaseYaw.TickFrequency = 100;
            this.trackPhaseYaw.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackPhaseYaw.Scroll += new System.EventHandler(this.trackPhaseYaw_Scroll);
            // 
            // trackPhaseHeave
            // 
            this.trackPhaseHeave.Location = new System.Drawing.Point(180, 93);
            this.trackPhaseHeave.Maximum = 500;
            this.trackPhaseHeave.Minimum = -500;
            this.trackPhaseHeave.Name = "trackPhaseHeave";
            this.trackPhaseHeave.Size = new System.Drawing.Size(87, 45);
            this.trackPhaseHeave.TabIndex = 44;
            this.trackPhaseHeave.TickFrequency = 100;
            this.trackPhaseHeave.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackPhaseHeave.Scroll += new System.EventHandler(this.trackPhaseHeave_Scroll);
            // 
            // trackPhaseRoll
            // 
            this.trackPhaseRoll.Location = new System.Drawing.Point(180, 55);
            this.trackPhaseRoll.Maximum = 500;
            this.trackPhaseRoll.Minimum = -500;
            this.trackPhaseRoll.Name = "trackPhaseRoll";
            this.trackPhaseRoll.Size = new System.Drawing.Size(87, 45);
            this.trackPhaseRoll.TabIndex = 43;
            this.trackPhaseRoll.TickFrequency = 100;
            this.trackPhaseRoll.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackPhaseRoll.Scroll += new System.EventHandler(this.trackPhaseRoll_Scroll);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(177, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(37, 13);
            this.label3.TabIndex = 42;
            this.label3.Text = "Phase";
            // 
            // trackPhasePitch
            // 
            this.trackPhasePitch.Location = new System.Drawing.Point(180, 18);
            this.trackPhasePitch.Maximum = 500;
            this.trackPhasePitch.Minimum = -500;
            this.trackPhasePitch.Name = "trackPhasePitch";
            this.trackPhasePitch.Size = new System.Drawing.Size(87, 45);
            this.trackPhasePitch.TabIndex = 41;
            this.trackPhasePitch.TickFrequency = 100;
            this.trackPhasePitch.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackPhasePitch.Value = 250;
            this.trackPhasePitch.Scroll += new System.EventHandler(this.trackPhasePitch_Scroll);
            // 
            // Options
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.checkBox3);
            this.Controls.Add(this.trackPhaseYaw);
            this.Controls.Add(this.trackPhaseHeave);
            this.Controls.Add(this.trackPhaseRoll);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.trackPhasePitch);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.radioButton3);
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.radioButton1);
            this.Controls.Add(this.trackMagYaw);
            this.Controls.Add(this.trackFreqYaw);
            this.Controls.Add(this.trackMagHeave);
            this.Controls.Add(this.trackFreqHeave);
            this.Controls.Add(this.trackMagRoll);
            this.Controls.Add(this.trackFreqRoll);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBox5);
            this.Controls.Add(this.checkBox4);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.checkBox2);
            this.Controls.Add(this.trackMagPitch);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.trackFreqPitch);
            this.Name = "Options";
            this.Size = new System.Drawing.Size(485, 196);
            this.Load += new System.EventHandler(this.Options_Load);
            ((System.ComponentModel.ISupportInitialize)(this.trackMagPitch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackFreqPitch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackMagRoll)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackFreqRoll)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackMagHeave)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackFreqHeave)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackMagYaw)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackFreqYaw)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackPhaseYaw)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackPhaseHeave)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackPhaseRoll)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackPhasePitch)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.TrackBar trackMagPitch;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.TrackBar trackFreqPitch;
        private System.Windows.Forms.CheckBox checkBox4;
        private System.Windows.Forms.CheckBox checkBox5;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TrackBar trackMagRoll;
        private System.Windows.Forms.TrackBar trackFreqRoll;
        private System.Windows.Forms.TrackBar trackMagHeave;
        private System.Windows.Forms.TrackBar trackFreqHeave;
        private System.Windows.Forms.TrackBar trackMagYaw;
        private System.Windows.Forms.TrackBar trackFreqYaw;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton3;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.CheckBox checkBox3;
        private System.Windows.Forms.TrackBar trackPhaseYaw;
        private System.Windows.Forms.TrackBar trackPhaseHeave;
        private System.Windows.Forms.TrackBar trackPhaseRoll;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TrackBar trackPhasePitch;
    }
}
