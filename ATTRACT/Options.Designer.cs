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
            this.buttonStop = new System.Windows.Forms.Button();
            this.buttonPlay = new System.Windows.Forms.Button();
            this.checkRoll = new System.Windows.Forms.CheckBox();
            this.trackMagPitch = new System.Windows.Forms.TrackBar();
            this.checkPitch = new System.Windows.Forms.CheckBox();
            this.trackFreqPitch = new System.Windows.Forms.TrackBar();
            this.checkHeave = new System.Windows.Forms.CheckBox();
            this.checkYaw = new System.Windows.Forms.CheckBox();
            this.labelFrequency = new System.Windows.Forms.Label();
            this.labelMagnitude = new System.Windows.Forms.Label();
            this.trackMagRoll = new System.Windows.Forms.TrackBar();
            this.trackFreqRoll = new System.Windows.Forms.TrackBar();
            this.trackMagHeave = new System.Windows.Forms.TrackBar();
            this.trackFreqHeave = new System.Windows.Forms.TrackBar();
            this.trackMagYaw = new System.Windows.Forms.TrackBar();
            this.trackFreqYaw = new System.Windows.Forms.TrackBar();
            this.radioWave = new System.Windows.Forms.RadioButton();
            this.radioSequence = new System.Windows.Forms.RadioButton();
            this.radioBoth = new System.Windows.Forms.RadioButton();
            this.buttonReset = new System.Windows.Forms.Button();
            this.checkContinuous = new System.Windows.Forms.CheckBox();
            this.trackPhaseYaw = new System.Windows.Forms.TrackBar();
            this.trackPhaseHeave = new System.Windows.Forms.TrackBar();
            this.trackPhaseRoll = new System.Windows.Forms.TrackBar();
            this.labelPhase = new System.Windows.Forms.Label();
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
            // buttonStop
            // 
            this.buttonStop.Location = new System.Drawing.Point(389, 151);
            this.buttonStop.Name = "buttonStop";
            this.buttonStop.Size = new System.Drawing.Size(88, 26);
            this.buttonStop.TabIndex = 20;
            this.buttonStop.Text = "Stop";
            this.buttonStop.UseVisualStyleBackColor = true;
            this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
            // 
            // buttonPlay
            // 
            this.buttonPlay.Location = new System.Drawing.Point(389, 119);
            this.buttonPlay.Name = "buttonPlay";
            this.buttonPlay.Size = new System.Drawing.Size(88, 26);
            this.buttonPlay.TabIndex = 19;
            this.buttonPlay.Text = "Play";
            this.buttonPlay.UseVisualStyleBackColor = true;
            this.buttonPlay.Click += new System.EventHandler(this.buttonPlay_Click);
            // 
            // checkRoll
            // 
            this.checkRoll.AutoSize = true;
            this.checkRoll.Checked = true;
            this.checkRoll.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkRoll.Location = new System.Drawing.Point(3, 58);
            this.checkRoll.Name = "checkRoll";
            this.checkRoll.Size = new System.Drawing.Size(44, 17);
            this.checkRoll.TabIndex = 17;
            this.checkRoll.Text = "Roll";
            this.checkRoll.UseVisualStyleBackColor = true;
            this.checkRoll.CheckedChanged += new System.EventHandler(this.checkRoll_CheckedChanged);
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
            // checkPitch
            // 
            this.checkPitch.AutoSize = true;
            this.checkPitch.Checked = true;
            this.checkPitch.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkPitch.Location = new System.Drawing.Point(3, 21);
            this.checkPitch.Name = "checkPitch";
            this.checkPitch.Size = new System.Drawing.Size(50, 17);
            this.checkPitch.TabIndex = 13;
            this.checkPitch.Text = "Pitch";
            this.checkPitch.UseVisualStyleBackColor = true;
            this.checkPitch.CheckedChanged += new System.EventHandler(this.checkPitch_CheckedChanged);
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
            // checkHeave
            // 
            this.checkHeave.AutoSize = true;
            this.checkHeave.Checked = true;
            this.checkHeave.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkHeave.Location = new System.Drawing.Point(3, 96);
            this.checkHeave.Name = "checkHeave";
            this.checkHeave.Size = new System.Drawing.Size(58, 17);
            this.checkHeave.TabIndex = 21;
            this.checkHeave.Text = "Heave";
            this.checkHeave.UseVisualStyleBackColor = true;
            this.checkHeave.CheckedChanged += new System.EventHandler(this.checkHeave_CheckedChanged);
            // 
            // checkYaw
            // 
            this.checkYaw.AutoSize = true;
            this.checkYaw.Checked = true;
            this.checkYaw.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkYaw.Location = new System.Drawing.Point(3, 132);
            this.checkYaw.Name = "checkYaw";
            this.checkYaw.Size = new System.Drawing.Size(47, 17);
            this.checkYaw.TabIndex = 22;
            this.checkYaw.Text = "Yaw";
            this.checkYaw.UseVisualStyleBackColor = true;
            this.checkYaw.CheckedChanged += new System.EventHandler(this.checkYaw_CheckedChanged);
            // 
            // labelFrequency
            // 
            this.labelFrequency.AutoSize = true;
            this.labelFrequency.Location = new System.Drawing.Point(88, 0);
            this.labelFrequency.Name = "labelFrequency";
            this.labelFrequency.Size = new System.Drawing.Size(57, 13);
            this.labelFrequency.TabIndex = 23;
            this.labelFrequency.Text = "Frequency";
            // 
            // labelMagnitude
            // 
            this.labelMagnitude.AutoSize = true;
            this.labelMagnitude.Location = new System.Drawing.Point(270, 0);
            this.labelMagnitude.Name = "labelMagnitude";
            this.labelMagnitude.Size = new System.Drawing.Size(57, 13);
            this.labelMagnitude.TabIndex = 24;
            this.labelMagnitude.Text = "Magnitude";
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
            // radioWave
            // 
            this.radioWave.AutoSize = true;
            this.radioWave.Checked = true;
            this.radioWave.Location = new System.Drawing.Point(389, 37);
            this.radioWave.Name = "radioWave";
            this.radioWave.Size = new System.Drawing.Size(54, 17);
            this.radioWave.TabIndex = 36;
            this.radioWave.TabStop = true;
            this.radioWave.Text = "Wave";
            this.radioWave.UseVisualStyleBackColor = true;
            this.radioWave.CheckedChanged += new System.EventHandler(this.radioWave_CheckedChanged);
            // 
            // radioSequence
            // 
            this.radioSequence.AutoSize = true;
            this.radioSequence.Location = new System.Drawing.Point(389, 60);
            this.radioSequence.Name = "radioSequence";
            this.radioSequence.Size = new System.Drawing.Size(74, 17);
            this.radioSequence.TabIndex = 37;
            this.radioSequence.TabStop = true;
            this.radioSequence.Text = "Sequence";
            this.radioSequence.UseVisualStyleBackColor = true;
            this.radioSequence.CheckedChanged += new System.EventHandler(this.radioSequence_CheckedChanged);
            // 
            // radioBoth
            // 
            this.radioBoth.AutoSize = true;
            this.radioBoth.Location = new System.Drawing.Point(389, 83);
            this.radioBoth.Name = "radioBoth";
            this.radioBoth.Size = new System.Drawing.Size(47, 17);
            this.radioBoth.TabIndex = 38;
            this.radioBoth.TabStop = true;
            this.radioBoth.Text = "Both";
            this.radioBoth.UseVisualStyleBackColor = true;
            this.radioBoth.Visible = false;
            this.radioBoth.CheckedChanged += new System.EventHandler(this.radioBoth_CheckedChanged);
            // 
            // buttonReset
            // 
            this.buttonReset.Location = new System.Drawing.Point(389, 5);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(88, 26);
            this.buttonReset.TabIndex = 39;
            this.buttonReset.Text = "Reset";
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // checkContinuous
            // 
            this.checkContinuous.AutoSize = true;
            this.checkContinuous.Checked = true;
            this.checkContinuous.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkContinuous.Location = new System.Drawing.Point(3, 155);
            this.checkContinuous.Name = "checkContinuous";
            this.checkContinuous.Size = new System.Drawing.Size(79, 17);
            this.checkContinuous.TabIndex = 40;
            this.checkContinuous.Text = "Continuous";
            this.checkContinuous.UseVisualStyleBackColor = true;
            this.checkContinuous.CheckedChanged += new System.EventHandler(this.checkContinuous_CheckedChanged);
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
            // labelPhase
            // 
            this.labelPhase.AutoSize = true;
            this.labelPhase.Location = new System.Drawing.Point(177, 0);
            this.labelPhase.Name = "labelPhase";
            this.labelPhase.Size = new System.Drawing.Size(37, 13);
            this.labelPhase.TabIndex = 42;
            this.labelPhase.Text = "Phase";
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
            this.Controls.Add(this.checkContinuous);
            this.Controls.Add(this.trackPhaseYaw);
            this.Controls.Add(this.trackPhaseHeave);
            this.Controls.Add(this.trackPhaseRoll);
            this.Controls.Add(this.labelPhase);
            this.Controls.Add(this.trackPhasePitch);
            this.Controls.Add(this.buttonReset);
            this.Controls.Add(this.radioBoth);
            this.Controls.Add(this.radioSequence);
            this.Controls.Add(this.radioWave);
            this.Controls.Add(this.trackMagYaw);
            this.Controls.Add(this.trackFreqYaw);
            this.Controls.Add(this.trackMagHeave);
            this.Controls.Add(this.trackFreqHeave);
            this.Controls.Add(this.trackMagRoll);
            this.Controls.Add(this.trackFreqRoll);
            this.Controls.Add(this.labelMagnitude);
            this.Controls.Add(this.labelFrequency);
            this.Controls.Add(this.checkYaw);
            this.Controls.Add(this.checkHeave);
            this.Controls.Add(this.buttonStop);
            this.Controls.Add(this.buttonPlay);
            this.Controls.Add(this.checkRoll);
            this.Controls.Add(this.trackMagPitch);
            this.Controls.Add(this.checkPitch);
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

        private System.Windows.Forms.Button buttonStop;
        private System.Windows.Forms.Button buttonPlay;
        private System.Windows.Forms.CheckBox checkRoll;
        private System.Windows.Forms.TrackBar trackMagPitch;
        private System.Windows.Forms.CheckBox checkPitch;
        private System.Windows.Forms.TrackBar trackFreqPitch;
        private System.Windows.Forms.CheckBox checkHeave;
        private System.Windows.Forms.CheckBox checkYaw;
        private System.Windows.Forms.Label labelFrequency;
        private System.Windows.Forms.Label labelMagnitude;
        private System.Windows.Forms.TrackBar trackMagRoll;
        private System.Windows.Forms.TrackBar trackFreqRoll;
        private System.Windows.Forms.TrackBar trackMagHeave;
        private System.Windows.Forms.TrackBar trackFreqHeave;
        private System.Windows.Forms.TrackBar trackMagYaw;
        private System.Windows.Forms.TrackBar trackFreqYaw;
        private System.Windows.Forms.RadioButton radioWave;
        private System.Windows.Forms.RadioButton radioSequence;
        private System.Windows.Forms.RadioButton radioBoth;
        private System.Windows.Forms.Button buttonReset;
        private System.Windows.Forms.CheckBox checkContinuous;
        private System.Windows.Forms.TrackBar trackPhaseYaw;
        private System.Windows.Forms.TrackBar trackPhaseHeave;
        private System.Windows.Forms.TrackBar trackPhaseRoll;
        private System.Windows.Forms.Label labelPhase;
        private System.Windows.Forms.TrackBar trackPhasePitch;
    }
}
