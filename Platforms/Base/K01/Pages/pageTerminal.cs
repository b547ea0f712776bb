using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PlatformCommon;
using System.Threading;



namespace Platforms.Base.K01.Pages
{
    [DesignTimeVisible(false)]
    public class pageTerminal : UserControl
    {
        PlatformCommon.Interface.IPlatform mPlatform;
        List<string> history = new List<string>();

        BellarexServoManager servo;
        BellarexManager bellarex;

        private IContainer components;
        private ListView listGalil;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private System.Windows.Forms.Timer timerGUI;
        private Label labelDescription;
        private BackgroundWorker backgroundWorker1;
        private Label label2;
        private PlatformCommon.Controls.SplitContainerEx splitContainerEx1;
        private Panel panel1;
        private Button button3;
        private Button button2;
        private ProgressBar progressBar1;
        private Button button1;
        private Button button4;
        private Button button5;

        public pageTerminal(PlatformCommon.Interface.IPlatform platform)
        {
            mPlatform = platform;

            servo = (BellarexServoManager)platform.GetObject("Servo");
            bellarex = (BellarexManager)platform.GetObject("Bellarex");

            InitializeComponent();

            Utilities.FixChildControls(this, true, true, true, true);
        }

        #region Controls

        public enum ListMode
        {
            All,
            Error,
            Temp,
            Flags,
        }

        #endregion



        #region GUI

        private void timerGUI_Tick(object sender, EventArgs e)
        {
            if (!Visible)
                return;
        }

        private void listGalil_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {

        }

        private void textCommand_KeyPress(object sender, KeyPressEventArgs e)
        {

        }


        private void textCommand_TextChanged(object sender, EventArgs e)
        {

        }
        #endregion



        /// <summary>
        /// Rebuilds the table: a 200-wide field column, then one column per drive in index order,
        /// matching the value order used by UpdateList.
        /// </summary>
        public void SetupList(ListMode mode)
        {



            listGalil.BeginUpdate();

            listGalil.Items.Clear();
            listGalil.Columns.Clear();
            listGalil.Columns.Add("Field").Width = 200;

            for (int i = 0; i < servo.Count; i++)
            {
                listGalil.Columns.Add(servo.GetByIndex(i).Name).Width = 70;
            }

            //get all the titles
            Type t = typeof(BellarexVars);
            Enum.GetUnderlyingType(t);

            List<string> vars = Enum.GetNames(t).ToList();
            Array ff2 = Enum.GetValues(t);

            List<string> final = new List<string>();
            if (mode == ListMode.All) final.AddRange(vars);

            // Temp also takes names containing "IIt". Only one branch applies because the mode has
            // a single value.
            if (mode == ListMode.Error) final.AddRange(vars.Where(e => e.StartsWith("Error_History")));
            else if (mode == ListMode.Temp) final.AddRange(vars.Where(e => e.Contains("_Temp") || e.Contains("Temp_") || e.Contains("IIt")));
            else if (mode == ListMode.Flags) final.AddRange(vars.Where(e => e.Contains("Flag")));

            for (int i = 0; i < final.Count; i++)
            {
                ListViewItem l = listGalil.Items.Add(final[i]);
                for (int j = 0; j < servo.Count; j++)
                {
                    l.SubItems.Add("");
                }
            }

            listGalil.EndUpdate();
        }

        /// <summary>
        /// Reads every listed variable from all drives on the calling thread, one row at a time.
        /// With no rows, the loop never runs.
        /// </summary>
        public void UpdateList()
        {
            // Any failure ends the pass and is logged. Rows already read keep their new values and
            // later rows stay as they were.
            try
            {

                // When not connected, the table keeps its blank or previous cells.
                if (mPlatform.IsConnected == false)
                    return;

                listGalil.BeginUpdate();

                //read all variables using a batch call
                progressBar1.Value = 0;
                // This is rows per percent. With 50 rows it is 0.5, so row 25 shows 26 / 0.5 = 52
                // and the last row shows exactly 100.
                double perf = listGalil.Items.Count / 100.0;
                for (int i = 0; i < listGalil.Items.Count; i++)
                {
                    //read the status
                    progressBar1.Value = (int)((i + 1) / perf);
                    ListViewItem item = listGalil.Items[i];

                    Console.WriteLine("Reading: " + item.Text);
                    // Row text must be an exact BellarexVars name. SetupList fills rows from
                    // Enum.GetNames, so only rows it created parse here.
                    BellarexVars var = (BellarexVars)Enum.Parse(typeof(BellarexVars), item.Text);
                    List<object> values = bellarex.ReadAll(var, false);
                    BellarexObject def = BellarexObjects.Get(var);

                    //set the output data
                    for (int j = 0; j < servo.Count; j++)
                    {
                        string value = string.Empty;

                        // Names ending in "Error" or "PWM_State" are shown in hex. The signed
                        // types go through the unsigned value first, so a raw 4294967295 prints as
                        // FFFFFFFF.
                        if (item.Text.EndsWith("Error") || item.Text.EndsWith("PWM_State"))
                        {
                            if (def.DataType == "Unsigned32")
                                value = "0x" + Convert.ToUInt32(values[j]).ToString("X");
                            else if (def.DataType == "Integer32")
                                value = "0x" + ((Int32)Convert.ToUInt32(values[j])).ToString("X");
                            else if (def.DataType == "Unsigned16")
                                value = "0x" + Convert.ToUInt16(values[j]).ToString("X");
                            else if (def.DataType == "Integer16")
                                value = "0x" + ((Int16)Convert.ToUInt16(values[j])).ToString("X");
                            else if (def.DataType == "Unsigned8")
                                value = "0x" + Convert.ToByte(values[j]).ToString("X");
                            else
                                value = values[j].ToString();
                        }
                        else
                        {
                            if ((def.DataType == "Unsigned32"))
                                value = Convert.ToUInt32(values[j]).ToString();
                            else if ((def.DataType == "Integer32"))
                                value = ((Int32)Convert.ToUInt32(values[j])).ToString();
                            else if (def.DataType == "Unsigned16")
                                value = Convert.ToUInt16(values[j]).ToString();
                            else if (def.DataType == "Integer16")
                                value = ((Int16)Convert.ToUInt16(values[j])).ToString();
                            else if (def.DataType == "Unsigned8")
                                value = Convert.ToByte(values[j]).ToString();
                            else
                                value = values[j].ToString();
                        }

                        // Sub-item 0 is the field name, so drive j goes in 1 + j. SetupList added
                        // one blank sub-item per drive, so this index exists as long as the drive
                        // count has not changed since then.
                        item.SubItems[1 + j].Text = value;
                    }
                }

                listGalil.EndUpdate();
                progressBar1.Value = 0;
            }
            catch (Exception ex)
            {
                listGalil.EndUpdate();
                progressBar1.Value = 0;
                ((LogManager)mPlatform.GetObject("Log")).Add("DATA: Read Failed (" + ex.Message + ")", LogType.Error);
            }
        }

        private void pageGalil_EnabledChanged(object sender, EventArgs e)
        {

        }

        private void button1_Click(object sender, EventArgs e)
        {
            SetupList(ListMode.All);
            UpdateList();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            SetupList(ListMode.Error);
            UpdateList();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            SetupList(ListMode.Flags);
            UpdateList();
        }

        /// <summary>
        /// Refresh keeps the current rows and rereads them. Before any load there are no rows, so
        /// it reads nothing.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            UpdateList();
        }

        private void button5_Click(object sender, EventArgs e)
        {
            SetupList(ListMode.Temp);
            UpdateList();
        }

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
            this.components = new Container();
            this.timerGUI = new System.Windows.Forms.Timer(this.components);
            this.labelDescription = new Label();
            this.backgroundWorker1 = new BackgroundWorker();
            this.splitContainerEx1 = new PlatformCommon.Controls.SplitContainerEx();
            this.listGalil = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.label2 = new Label();
            this.button1 = new Button();
            this.progressBar1 = new ProgressBar();
            this.panel1 = new Panel();
            this.button2 = new Button();
            this.button3 = new Button();
            this.button4 = new Button();
            this.button5 = new Button();
            ((ISupportInitialize)(this.splitContainerEx1)).BeginInit();
            this.splitContainerEx1.Panel1.SuspendLayout();
            this.splitContainerEx1.Panel2.SuspendLayout();
            this.splitContainerEx1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // timerGUI
            // 
            this.timerGUI.Enabled = true;
            this.timerGUI.Tick += new EventHandler(this.timerGUI_Tick);
            // 
            // labelDescription
            // 
            this.labelDescription.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelDescription.Location = new Point(13, 0);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new Size(500, 40);
            this.labelDescription.TabIndex = 10;
            this.labelDescription.Tag = ".";
            this.labelDescription.Text = "Data Viewer";
            this.labelDescription.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            // 
            // splitContainerEx1
            // 
            this.splitContainerEx1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.splitContainerEx1.FixedPanel = FixedPanel.Panel2;
            this.splitContainerEx1.Location = new Point(13, 43);
            this.splitContainerEx1.Name = "splitContainerEx1";
            // 
            // splitContainerEx1.Panel1
            // 
            this.splitContainerEx1.Panel1.Controls.Add(this.listGalil);
            this.splitContainerEx1.Panel1.Controls.Add(this.label2);
            this.splitContainerEx1.Panel1MinSize = 100;
            // 
            // splitContainerEx1.Panel2
            // 
            this.splitContainerEx1.Panel2.Controls.Add(this.panel1);
            this.splitContainerEx1.Panel2MinSize = 100;
            this.splitContainerEx1.Size = new Size(1067, 350);
            this.splitContainerEx1.SplitterBorderWidth = 0;
            this.splitContainerEx1.SplitterColor = SystemColors.Control;
            this.splitContainerEx1.SplitterDelayResize = true;
            this.splitContainerEx1.SplitterDelayResizeInterval = 100;
            this.splitContainerEx1.SplitterDisabled = false;
            this.splitContainerEx1.SplitterDistance = 856;
            this.splitContainerEx1.SplitterMargin = new Padding(0);
            this.splitContainerEx1.TabIndex = 12;
            this.splitContainerEx1.TabStop = false;
            // 
            // listGalil
            // 
            this.listGalil.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.listGalil.Columns.AddRange(new ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.listGalil.FullRowSelect = true;
            this.listGalil.HideSelection = false;
            this.listGalil.Location = new Point(0, 16);
            this.listGalil.Margin = new Padding(0, 3, 0, 0);
            this.listGalil.MultiSelect = false;
            this.listGalil.Name = "listGalil";
            this.listGalil.Size = new Size(856, 334);
            this.listGalil.TabIndex = 2;
            this.listGalil.UseCompatibleStateImageBehavior = false;
            this.listGalil.View = View.Details;
            this.listGalil.SelectedIndexChanged += new EventHandler(this.listGalil_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Name";
            this.columnHeader1.Width = 200;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Value";
            this.columnHeader2.Width = 100;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(-3, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(68, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "Data Record";
            // 
            // button1
            // 
            this.button1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.button1.Location = new Point(3, 16);
            this.button1.Name = "button1";
            this.button1.Size = new Size(201, 36);
            this.button1.TabIndex = 13;
            this.button1.Text = "Load All";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.progressBar1.Location = new Point(3, 324);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(201, 23);
            this.progressBar1.TabIndex = 14;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button5);
            this.panel1.Controls.Add(this.button4);
            this.panel1.Controls.Add(this.button3);
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.progressBar1);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Margin = new Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(207, 350);
            this.panel1.TabIndex = 4;
            // 
            // button2
            // 
            this.button2.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.button2.Location = new Point(3, 58);
            this.button2.Name = "button2";
            this.button2.Size = new Size(201, 36);
            this.button2.TabIndex = 15;
            this.button2.Text = "Load Error History";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // button3
            // 
            this.button3.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.button3.Location = new Point(3, 142);
            this.button3.Name = "button3";
            this.button3.Size = new Size(201, 36);
            this.button3.TabIndex = 16;
            this.button3.Text = "Load Flags";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new EventHandler(this.button3_Click);
            // 
            // button4
            // 
            this.button4.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.button4.Location = new Point(3, 282);
            this.button4.Name = "button4";
            this.button4.Size = new Size(201, 36);
            this.button4.TabIndex = 17;
            this.button4.Text = "Refresh";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new EventHandler(this.button4_Click);
            // 
            // button5
            // 
            this.button5.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.button5.Location = new Point(3, 100);
            this.button5.Name = "button5";
            this.button5.Size = new Size(201, 36);
            this.button5.TabIndex = 18;
            this.button5.Text = "Load Temps";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new EventHandler(this.button5_Click);
            // 
            // pageTerminal
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.BackColor = SystemColors.Control;
            this.Controls.Add(this.splitContainerEx1);
            this.Controls.Add(this.labelDescription);
            this.Name = "pageTerminal";
            this.Padding = new Padding(10);
            this.Size = new Size(1093, 406);
            this.EnabledChanged += new EventHandler(this.pageGalil_EnabledChanged);
            this.splitContainerEx1.Panel1.ResumeLayout(false);
            this.splitContainerEx1.Panel1.PerformLayout();
            this.splitContainerEx1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainerEx1)).EndInit();
            this.splitContainerEx1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
