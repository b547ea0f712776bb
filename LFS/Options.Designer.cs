namespace LFS
{
    partial class Options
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
            this.buttonAutoConfigure = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonAutoConfigure
            // 
            this.buttonAutoConfigure.Location = new System.Drawing.Point(3, 3);
            this.buttonAutoConfigure.Name = "buttonAutoConfigure";
            this.buttonAutoConfigure.Size = new System.Drawing.Size(168, 38);
            this.buttonAutoConfigure.TabIndex = 1;
            this.buttonAutoConfigure.Text = "Auto Configure LFS...";
            this.buttonAutoConfigure.UseVisualStyleBackColor = true;
            this.buttonAutoConfigure.Click += new System.EventHandler(this.buttonAutoConfigure_Click);
            // 
            // Options
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.buttonAutoConfigure);
            this.Name = "Options";
            this.Size = new System.Drawing.Size(386, 248);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button buttonAutoConfigure;
    }
}
