namespace DCS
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkPatch = new System.Windows.Forms.CheckBox();
            this.buttonInstall = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkPatch
            // 
            this.checkPatch.AutoSize = true;
            this.checkPatch.Location = new System.Drawing.Point(3, 3);
            this.checkPatch.Name = "checkPatch";
            this.checkPatch.Size = new System.Drawing.Size(119, 17);
            this.checkPatch.TabIndex = 0;
            this.checkPatch.Text = "Use Network Patch";
            this.checkPatch.UseVisualStyleBackColor = true;
            this.checkPatch.Visible = false;
            // 
            // buttonInstall
            // 
            this.buttonInstall.Location = new System.Drawing.Point(3, 3);
            this.buttonInstall.Name = "buttonInstall";
            this.buttonInstall.Size = new System.Drawing.Size(168, 38);
            this.buttonInstall.TabIndex = 1;
            this.buttonInstall.Text = "Install DCS Plugin...";
            this.buttonInstall.UseVisualStyleBackColor = true;
            this.buttonInstall.Click += new System.EventHandler(this.buttonInstall_Click);
            // 
            // Options
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.buttonInstall);
            this.Controls.Add(this.checkPatch);
            this.Name = "Options";
            this.Size = new System.Drawing.Size(386, 203);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox checkPatch;
        private System.Windows.Forms.Button buttonInstall;
    }
}
