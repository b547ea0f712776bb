namespace Piboso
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
            this.checkPatch = new System.Windows.Forms.CheckBox();
            this.buttonInstallWRS = new System.Windows.Forms.Button();
            this.buttonInstallKRP = new System.Windows.Forms.Button();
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
            // buttonInstallWRS
            // 
            this.buttonInstallWRS.Location = new System.Drawing.Point(3, 3);
            this.buttonInstallWRS.Name = "buttonInstallWRS";
            this.buttonInstallWRS.Size = new System.Drawing.Size(168, 38);
            this.buttonInstallWRS.TabIndex = 1;
            this.buttonInstallWRS.Text = "Install WorldRacingSeries Plugin...";
            this.buttonInstallWRS.UseVisualStyleBackColor = true;
            this.buttonInstallWRS.Click += new System.EventHandler(this.buttonInstallWRS_Click);
            // 
            // buttonInstallKRP
            // 
            this.buttonInstallKRP.Location = new System.Drawing.Point(3, 47);
            this.buttonInstallKRP.Name = "buttonInstallKRP";
            this.buttonInstallKRP.Size = new System.Drawing.Size(168, 38);
            this.buttonInstallKRP.TabIndex = 2;
            this.buttonInstallKRP.Text = "Install KartRacingPro Plugin...";
            this.buttonInstallKRP.UseVisualStyleBackColor = true;
            this.buttonInstallKRP.Click += new System.EventHandler(this.buttonInstallKRP_Click);
            // 
            // Options
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.buttonInstallKRP);
            this.Controls.Add(this.buttonInstallWRS);
            this.Controls.Add(this.checkPatch);
            this.Name = "Options";
            this.Size = new System.Drawing.Size(386, 248);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox checkPatch;
        private System.Windows.Forms.Button buttonInstallWRS;
        private System.Windows.Forms.Button buttonInstallKRP;
    }
}
