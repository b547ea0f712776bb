/*
 * A WinForms page that shows a table of BellarexVars values, with one row per variable name and
 * one column per servo drive. A load button picks a ListMode, and SetupList rebuilds the rows and
 * columns from the enum names. UpdateList then reads each row through the bellarex manager and
 * formats every drive's value by the variable's declared data type. Both methods rely on the servo
 * manager's drive count staying the same between them. Refresh reruns only the read.
 */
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
        /// <summary>
        /// Used for the connection check before reading, and to look up the log manager when a read
        /// fails.
        /// </summary>
        PlatformCommon.Interface.IPlatform mPlatform;
        List<string> history = new List<string>();

        /// <summary>
        /// Supplies the drive count and drive names. Its Count sets the number of value columns in
        /// SetupList and the number of values taken per row in UpdateList.
        /// </summary>
        BellarexServoManager servo;
        /// <summary>
        /// ReadAll on this manager gives one value per drive for a variable, and UpdateList indexes
        /// it by drive position.
        /// </summary>
        BellarexManager bellarex;

        private IContainer components;
        private ListView listGalil;
        private ColumnHeader columnName;
        private ColumnHeader columnValue;
        private System.Windows.Forms.Timer timerGUI;
        private Label labelDescription;
        private BackgroundWorker backgroundWorker;
        private Label labelDataRecord;
        private PlatformCommon.Controls.SplitContainerEx splitContainer;
        private Panel panelButtons;
        private Button buttonLoadFlags;
        private Button buttonLoadErrorHistory;
        private ProgressBar progressRead;
        private Button buttonLoadAll;
        private Button buttonRefresh;
        private Button buttonLoadTemps;

        public pageTerminal(PlatformCommon.Interface.IPlatform platform)
        {
            mPlatform = platform;

            // Both lookups run before InitializeComponent. If either returns an object of another
            // type, the cast throws and the page is never built.
            servo = (BellarexServoManager)platform.GetObject("Servo");
            bellarex = (BellarexManager)platform.GetObject("Bellarex");

            InitializeComponent();

            Utilities.FixChildControls(this, true, true, true, true);
        }

        #region Controls

        /// <summary>
        /// Chooses which enum names SetupList turns into rows. All takes every name, and the others
        /// filter by substring.
        /// </summary>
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



            // BeginUpdate and EndUpdate stop redraws while everything is replaced. Clearing the
            // columns also removes the designer's Name and Value columns.
            listGalil.BeginUpdate();

            listGalil.Items.Clear();
            listGalil.Columns.Clear();
            listGalil.Columns.Add("Field").Width = 200;

            for (int i = 0; i < servo.Count; i++)
            {
                listGalil.Columns.Add(servo.GetByIndex(i).Name).Width = 70;
            }

            //get all the titles
            List<string> vars = Enum.GetNames(typeof(BellarexVars)).ToList();

            List<string> fields = new List<string>();
            // In every mode the rows keep the order Enum.GetNames returns, because Where does not
            // reorder.
            if (mode == ListMode.All) fields.AddRange(vars);

            // Temp also takes names containing "IIt". Only one branch applies because the mode has
            // a single value.
            if (mode == ListMode.Error) fields.AddRange(vars.Where(e => e.StartsWith("Error_History")));
            else if (mode == ListMode.Temp) fields.AddRange(vars.Where(e => e.Contains("_Temp") || e.Contains("Temp_") || e.Contains("IIt")));
            else if (mode == ListMode.Flags) fields.AddRange(vars.Where(e => e.Contains("Flag")));

            for (int i = 0; i < fields.Count; i++)
            {
                // Items.Add makes the field name sub-item 0. The blanks added after it give each
                // drive a cell that UpdateList can overwrite by index.
                ListViewItem row = listGalil.Items.Add(fields[i]);
                for (int j = 0; j < servo.Count; j++)
                {
                    row.SubItems.Add("");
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

                // This comes after the connection check, so the early return skips both
                // BeginUpdate and EndUpdate and they stay paired.
                listGalil.BeginUpdate();

                //read all variables using a batch call
                progressRead.Value = 0;
                // This is rows per percent. With 50 rows it is 0.5, so row 25 shows 26 / 0.5 = 52
                // and the last row shows exactly 100.
                double rowsPerPercent = listGalil.Items.Count / 100.0;
                for (int i = 0; i < listGalil.Items.Count; i++)
                {
                    //read the status
                    progressRead.Value = (int)((i + 1) / rowsPerPercent);
                    ListViewItem item = listGalil.Items[i];

                    Console.WriteLine("Reading: " + item.Text);
                    // Row text must be an exact BellarexVars name. SetupList fills rows from
                    // Enum.GetNames, so only rows it created parse here.
                    BellarexVars variable = (BellarexVars)Enum.Parse(typeof(BellarexVars), item.Text);
                    // The result is read as values[j] for each j below servo.Count. A shorter list
                    // raises an out-of-range exception, which the catch logs before ending the
                    // pass.
                    List<object> values = bellarex.ReadAll(variable, false);
                    // The definition's DataType string alone picks the conversion below. Any type
                    // not listed falls back to the value's own ToString.
                    BellarexObject def = BellarexObjects.Get(variable);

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
                            // Signed types are read as unsigned and then cast. A raw 4294967295
                            // prints as -1 for Integer32, and 65535 as -1 for Integer16.
                            // Convert.ToUInt32 throws OverflowException on a negative input, which
                            // ends the pass through the catch.
                            if (def.DataType == "Unsigned32")
                                value = Convert.ToUInt32(values[j]).ToString();
                            else if (def.DataType == "Integer32")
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

                // After a full pass, the bar returns to 0 so the next read starts empty.
                listGalil.EndUpdate();
                progressRead.Value = 0;
            }
            catch (Exception ex)
            {
                // The catch repeats the cleanup, so a failure mid-pass does not leave the list
                // with redraw suspended.
                listGalil.EndUpdate();
                progressRead.Value = 0;
                ((LogManager)mPlatform.GetObject("Log")).Add("DATA: Read Failed (" + ex.Message + ")", LogType.Error);
            }
        }

        private void pageTerminal_EnabledChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Each load button rebuilds the rows before reading, because UpdateList reads whatever
        /// rows the table already holds.
        /// </summary>
        private void buttonLoadAll_Click(object sender, EventArgs e)
        {
            SetupList(ListMode.All);
            UpdateList();
        }

        private void buttonLoadErrorHistory_Click(object sender, EventArgs e)
        {
            SetupList(ListMode.Error);
            UpdateList();
        }

        private void buttonLoadFlags_Click(object sender, EventArgs e)
        {
            SetupList(ListMode.Flags);
            UpdateList();
        }

        /// <summary>
        /// Refresh keeps the current rows and rereads them. Before any load there are no rows, so
        /// it reads nothing.
        /// </summary>
        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            UpdateList();
        }

        private void buttonLoadTemps_Click(object sender, EventArgs e)
        {
            SetupList(ListMode.Temp);
            UpdateList();
        }

        /// <summary>
        /// The components container owns timerGUI, so disposing the container also disposes the
        /// timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout for the page. The list view starts with the Name and Value columns,
        /// which the first SetupList replaces. The buttons sit in the fixed right panel of the
        /// split container and are wired to the load and refresh handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.timerGUI = new System.Windows.Forms.Timer(this.components);
            this.labelDescription = new Label();
            this.backgroundWorker = new BackgroundWorker();
            this.splitContainer = new PlatformCommon.Controls.SplitContainerEx();
            this.listGalil = new ListView();
            this.columnName = new ColumnHeader();
            this.columnValue = new ColumnHeader();
            this.labelDataRecord = new Label();
            this.buttonLoadAll = new Button();
            this.progressRead = new ProgressBar();
            this.panelButtons = new Panel();
            this.buttonLoadErrorHistory = new Button();
            this.buttonLoadFlags = new Button();
            this.buttonRefresh = new Button();
            this.buttonLoadTemps = new Button();
            ((ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.panelButtons.SuspendLayout();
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
            // backgroundWorker
            // 
            this.backgroundWorker.WorkerSupportsCancellation = true;
            // 
            // splitContainer
            // 
            this.splitContainer.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.splitContainer.FixedPanel = FixedPanel.Panel2;
            this.splitContainer.Location = new Point(13, 43);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.listGalil);
            this.splitContainer.Panel1.Controls.Add(this.labelDataRecord);
            this.splitContainer.Panel1MinSize = 100;
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.panelButtons);
            this.splitContainer.Panel2MinSize = 100;
            this.splitContainer.Size = new Size(1067, 350);
            this.splitContainer.SplitterBorderWidth = 0;
            this.splitContainer.SplitterColor = SystemColors.Control;
            this.splitContainer.SplitterDelayResize = true;
            this.splitContainer.SplitterDelayResizeInterval = 100;
            this.splitContainer.SplitterDisabled = false;
            this.splitContainer.SplitterDistance = 856;
            this.splitContainer.SplitterMargin = new Padding(0);
            this.splitContainer.TabIndex = 12;
            this.splitContainer.TabStop = false;
            // 
            // listGalil
            // 
            this.listGalil.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.listGalil.Columns.AddRange(new ColumnHeader[] {
            this.columnName,
            this.columnValue});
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
            // columnName
            // 
            this.columnName.Text = "Name";
            this.columnName.Width = 200;
            // 
            // columnValue
            // 
            this.columnValue.Text = "Value";
            this.columnValue.Width = 100;
            // 
            // labelDataRecord
            // 
            this.labelDataRecord.AutoSize = true;
            this.labelDataRecord.Location = new Point(-3, 0);
            this.labelDataRecord.Name = "labelDataRecord";
            this.labelDataRecord.Size = new Size(68, 13);
            this.labelDataRecord.TabIndex = 11;
            this.labelDataRecord.Text = "Data Record";
            // 
            // buttonLoadAll
            // 
            this.buttonLoadAll.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.buttonLoadAll.Location = new Point(3, 16);
            this.buttonLoadAll.Name = "buttonLoadAll";
            this.buttonLoadAll.Size = new Size(201, 36);
            this.buttonLoadAll.TabIndex = 13;
            this.buttonLoadAll.Text = "Load All";
            this.buttonLoadAll.UseVisualStyleBackColor = true;
            this.buttonLoadAll.Click += new EventHandler(this.buttonLoadAll_Click);
            // 
            // progressRead
            // 
            this.progressRead.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.progressRead.Location = new Point(3, 324);
            this.progressRead.Name = "progressRead";
            this.progressRead.Size = new Size(201, 23);
            this.progressRead.TabIndex = 14;
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.buttonLoadTemps);
            this.panelButtons.Controls.Add(this.buttonRefresh);
            this.panelButtons.Controls.Add(this.buttonLoadFlags);
            this.panelButtons.Controls.Add(this.buttonLoadErrorHistory);
            this.panelButtons.Controls.Add(this.progressRead);
            this.panelButtons.Controls.Add(this.buttonLoadAll);
            this.panelButtons.Dock = DockStyle.Fill;
            this.panelButtons.Location = new Point(0, 0);
            this.panelButtons.Margin = new Padding(0);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new Size(207, 350);
            this.panelButtons.TabIndex = 4;
            // 
            // buttonLoadErrorHistory
            // 
            this.buttonLoadErrorHistory.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.buttonLoadErrorHistory.Location = new Point(3, 58);
            this.buttonLoadErrorHistory.Name = "buttonLoadErrorHistory";
            this.buttonLoadErrorHistory.Size = new Size(201, 36);
            this.buttonLoadErrorHistory.TabIndex = 15;
            this.buttonLoadErrorHistory.Text = "Load Error History";
            this.buttonLoadErrorHistory.UseVisualStyleBackColor = true;
            this.buttonLoadErrorHistory.Click += new EventHandler(this.buttonLoadErrorHistory_Click);
            // 
            // buttonLoadFlags
            // 
            this.buttonLoadFlags.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.buttonLoadFlags.Location = new Point(3, 142);
            this.buttonLoadFlags.Name = "buttonLoadFlags";
            this.buttonLoadFlags.Size = new Size(201, 36);
            this.buttonLoadFlags.TabIndex = 16;
            this.buttonLoadFlags.Text = "Load Flags";
            this.buttonLoadFlags.UseVisualStyleBackColor = true;
            this.buttonLoadFlags.Click += new EventHandler(this.buttonLoadFlags_Click);
            // 
            // buttonRefresh
            // 
            this.buttonRefresh.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.buttonRefresh.Location = new Point(3, 282);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new Size(201, 36);
            this.buttonRefresh.TabIndex = 17;
            this.buttonRefresh.Text = "Refresh";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Click += new EventHandler(this.buttonRefresh_Click);
            // 
            // buttonLoadTemps
            // 
            this.buttonLoadTemps.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.buttonLoadTemps.Location = new Point(3, 100);
            this.buttonLoadTemps.Name = "buttonLoadTemps";
            this.buttonLoadTemps.Size = new Size(201, 36);
            this.buttonLoadTemps.TabIndex = 18;
            this.buttonLoadTemps.Text = "Load Temps";
            this.buttonLoadTemps.UseVisualStyleBackColor = true;
            this.buttonLoadTemps.Click += new EventHandler(this.buttonLoadTemps_Click);
            // 
            // pageTerminal
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.BackColor = SystemColors.Control;
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.labelDescription);
            this.Name = "pageTerminal";
            this.Padding = new Padding(10);
            this.Size = new Size(1093, 406);
            this.EnabledChanged += new EventHandler(this.pageTerminal_EnabledChanged);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel1.PerformLayout();
            this.splitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
