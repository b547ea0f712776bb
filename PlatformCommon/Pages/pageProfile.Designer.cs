namespace PlatformCommon.Pages
{
    partial class pageProfile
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
            this.comboProfile = new System.Windows.Forms.ComboBox();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.textName = new System.Windows.Forms.TextBox();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.checkSimple = new System.Windows.Forms.CheckBox();
            this.labelMessage = new System.Windows.Forms.Label();
            this.panelValues = new System.Windows.Forms.FlowLayoutPanel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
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
            this.labelDescription.Text = "Profiles";
            this.labelDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboProfile
            // 
            this.comboProfile.DisplayMember = "Name";
            this.comboProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboProfile.Location = new System.Drawing.Point(13, 45);
            this.comboProfile.Name = "comboProfile";
            this.comboProfile.Size = new System.Drawing.Size(200, 21);
            this.comboProfile.TabIndex = 1;
            this.comboProfile.SelectionChangeCommitted += new System.EventHandler(this.comboProfile_SelectionChangeCommitted);
            // 
            // buttonRemove
            // 
            this.buttonRemove.Location = new System.Drawing.Point(219, 43);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(75, 25);
            this.buttonRemove.TabIndex = 2;
            this.buttonRemove.Text = "Remove";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // textName
            // 
            this.textName.Location = new System.Drawing.Point(13, 75);
            this.textName.Name = "textName";
            this.textName.Size = new System.Drawing.Size(200, 20);
            this.textName.TabIndex = 3;
            // 
            // buttonAdd
            // 
            this.buttonAdd.Location = new System.Drawing.Point(219, 72);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(75, 25);
            this.buttonAdd.TabIndex = 4;
            this.buttonAdd.Text = "Add";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // checkSimple
            // 
            this.checkSimple.AutoSize = true;
            this.checkSimple.Location = new System.Drawing.Point(310, 47);
            this.checkSimple.Name = "checkSimple";
            this.checkSimple.Size = new System.Drawing.Size(85, 17);
            this.checkSimple.TabIndex = 5;
            this.checkSimple.Text = "Simple Mode";
            this.checkSimple.UseVisualStyleBackColor = true;
            this.checkSimple.CheckedChanged += new System.EventHandler(this.checkSimple_CheckedChanged);
            // 
            // labelMessage
            // 
            this.labelMessage.ForeColor = System.Drawing.Color.Firebrick;
            this.labelMessage.Location = new System.Drawing.Point(13, 102);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(520, 18);
            this.labelMessage.TabIndex = 6;
            // 
            // panelValues
            // 
            this.panelValues.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelValues.AutoScroll = true;
            this.panelValues.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.panelValues.Location = new System.Drawing.Point(13, 124);
            this.panelValues.Name = "panelValues";
            this.panelValues.Size = new System.Drawing.Size(531, 297);
            this.panelValues.TabIndex = 7;
            this.panelValues.WrapContents = false;
            // 
            // timerGUI
            // 
            this.timerGUI.Enabled = true;
            this.timerGUI.Interval = 500;
            this.timerGUI.Tick += new System.EventHandler(this.timerGUI_Tick);
            // 
            // pageProfile
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.panelValues);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.checkSimple);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.textName);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.comboProfile);
            this.Controls.Add(this.labelDescription);
            this.Name = "pageProfile";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.Size = new System.Drawing.Size(557, 431);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.ComboBox comboProfile;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.TextBox textName;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.CheckBox checkSimple;
        private System.Windows.Forms.Label labelMessage;
        private System.Windows.Forms.FlowLayoutPanel panelValues;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Timer timerGUI;
    }
}
