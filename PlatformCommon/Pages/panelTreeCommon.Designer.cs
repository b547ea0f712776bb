namespace PlatformCommon.Pages
{
    partial class panelTreeCommon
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
            this.treePages = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // treePages
            // 
            this.treePages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treePages.HideSelection = false;
            this.treePages.Name = "treePages";
            this.treePages.TabIndex = 0;
            this.treePages.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treePages_AfterSelect);
            // 
            // panelTreeCommon
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.treePages);
            this.Name = "panelTreeCommon";
            this.Size = new System.Drawing.Size(200, 400);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TreeView treePages;
    }
}
