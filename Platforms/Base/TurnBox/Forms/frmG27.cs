/*
 * Edits joystick bindings for G27 inputs, showing one row per input with its current binding and
 * Assign and Clear buttons. mMap is built from the mapper's Map in the constructor, every edit
 * goes to mMap, and buttonOK_Click hands it to SetMapping. Assign marks one input as listened for.
 * timerListen then calls ListenMapping on each tick until it reports a binding or five seconds
 * pass since the last Assign, and UpdateDetails refreshes the row's label whenever listening
 * starts or ends.
 */
using PlatformCommon.Interface;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Timers;
using System.Windows.Forms;

namespace Platforms.Base.TurnBox.Forms
{
    public partial class frmG27 : Form
    {
        IPlatform mPlatform;
        PlatformCommon.JoystickMapper mJoyMap;
        PlatformCommon.JoystickMap mMap;

        /// <summary>
        /// ID of the input being listened for, or 0 when none. Inputs with ID 0 get no row in
        /// frmG27_Load, so 0 is free to mean none.
        /// </summary>
        int listenID = 0;

        public frmG27(IPlatform platform)
        {
            mPlatform = platform;
            mJoyMap = (PlatformCommon.JoystickMapper)mPlatform.GetObject("JoyMap");
            mMap = new PlatformCommon.JoystickMap(mJoyMap.Map);

            InitializeComponent();
            Utilities.FixChildControls(this, true, true, true, true);
        }

        private void frmG27_Load(object sender, EventArgs e)
        {
            // Builds the rows inside a panel hosted in treeViewInputs, with that panel's layout
            // suspended while the rows are added.
            using (var c = new CursorWait(true, false))
            {
                // The panel is added as the first child of treeViewInputs, and UpdateDetails finds it
                // as treeViewInputs.Controls[0].
                var fpMain = new FlowLayoutPanel();
                fpMain.Dock = DockStyle.Fill;
                fpMain.FlowDirection = FlowDirection.TopDown;
                fpMain.WrapContents = false;
                fpMain.AutoScroll = true;

                treeViewInputs.Controls.Add(fpMain);


                fpMain.SuspendLayout();

                foreach (var map in mMap.Inputs)
                {
                    if (!map.ID.Equals(0))
                    {
                        FlowLayoutPanel fp = new FlowLayoutPanel();
                        fp.FlowDirection = FlowDirection.LeftToRight;
                        fp.Width = 500;
                        fp.Height = 30;
                        // The row and both of its buttons carry the input in Tag, so the click
                        // handlers and UpdateDetails know which input they belong to.
                        fp.Tag = map;

                        Label lName = new Label();
                        lName.Text = ((G27.INPUTS)map.ID).ToString();
                        lName.Width = 120;
                        lName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

                        Label lID = new Label();
                        lID.Name = "DETAILS";
                        // An axis binding shows the device GUID and then a sign plus the axis
                        // name, with "-" when inverted. Without an axis, a button index of 0 or
                        // more shows as, for example, "B3" for button 3. With neither set, the
                        // label reads "Empty".
                        lID.Text = (map.Axis >= 0 ? map.Guid.ToString() + Environment.NewLine + (map.Invert ? "-" : "+") + ((PlatformCommon.DIINPUTID)map.Axis).ToString() : (map.Button >= 0 ? map.Guid.ToString() + Environment.NewLine + "B" + map.Button.ToString() : "Empty"));
                        lID.Width = 200;
                        lID.Font = new Font(lID.Font.FontFamily, 6.0f, FontStyle.Regular);
                        lID.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

                        Button bAssign = new Button();
                        bAssign.AutoSize = true;
                        bAssign.Name = "ASSIGN";
                        bAssign.Tag = map;
                        bAssign.Text = "Assign";
                        bAssign.Click += buttonAssign_Click;

                        Button bClear = new Button();
                        bClear.AutoSize = true;
                        bClear.Name = "CLEAR";
                        bClear.Tag = map;
                        bClear.Text = "Clear";
                        bClear.Click += buttonClear_Click;

                        fp.Controls.Add(lName);
                        fp.Controls.Add(lID);
                        fp.Controls.Add(bAssign);
                        fp.Controls.Add(bClear);

                        fpMain.Controls.Add(fp);

                    }
                }

                fpMain.ResumeLayout();
            }
        }

        /// <summary>
        /// Searches the rows for the one tagged with id and sets its DETAILS label to
        /// "Listening..." while that id is listened for, or to the binding text otherwise. It
        /// returns at once if the panel has not been built.
        /// </summary>
        private void UpdateDetails(int id)
        {
            Control p = null;

            if (treeViewInputs.Controls.Count > 0)
            {
                p = treeViewInputs.Controls[0];
            }
            else
            {
                return;
            }

            foreach (FlowLayoutPanel fp in p.Controls)
            {
                PlatformCommon.JoystickInput map = (PlatformCommon.JoystickInput)fp.Tag;

                if (map.ID.Equals(id))
                {
                    Control c = fp.Controls.Find("DETAILS", true).FirstOrDefault();

                    if (c != null)
                    {
                        if(listenID == id)
                        {
                            ((Label)c).Text = "Listening...";
                        }
                        else
                        {
                            ((Label)c).Text = (map.Axis >= 0 ? map.Guid.ToString() + Environment.NewLine + (map.Invert ? "-" : "+") + ((PlatformCommon.DIINPUTID)map.Axis).ToString() : (map.Button >= 0 ? map.Guid.ToString() + Environment.NewLine + "B" + map.Button.ToString() : "Empty"));

                        }
                        
                    }
                }
            }
        }

        public void buttonAssign_Click(object sender, EventArgs e)
        {
            PlatformCommon.JoystickInput map = (PlatformCommon.JoystickInput)((Button)sender).Tag;

            // listenID is cleared before refreshing the previous row so that row shows its binding
            // again. It is then set to the new ID so the new row shows "Listening...", and the
            // watch restart gives the new input a fresh five seconds.
            int previd = listenID;
            listenID = 0;
            UpdateDetails(previd);
            listenID = map.ID;
            UpdateDetails(map.ID);
            listenWatch.Restart();

            mJoyMap.BeginListenMapping();
        }

        public void buttonClear_Click(object sender, EventArgs e)
        {
            PlatformCommon.JoystickInput map = (PlatformCommon.JoystickInput)((Button)sender).Tag;
            mJoyMap.ClearMapping(mMap, map.ID);

            UpdateDetails(map.ID);

        }

        /// <summary>
        /// Started when the form is created and restarted by each Assign click; timerListen_Tick
        /// measures the five-second listening limit from it.
        /// </summary>
        Stopwatch listenWatch = Stopwatch.StartNew();
        private void timerListen_Tick(object sender, EventArgs e)
        {
            // Five seconds after the last Assign, any pending listen is dropped and its row
            // restored. The watch keeps running, so later ticks find listenID already 0 and skip
            // the refresh.
            if (listenWatch.Elapsed.TotalSeconds > 5)
            {
                int previd = listenID;
                listenID = 0;

                if (previd != 0)
                {
                    UpdateDetails(previd);
                }

            }

            if (listenID != 0)
            {
                // ListenMapping receives mMap and the target ID; a true result ends listening and
                // refreshes the row with the new binding.
                if (mJoyMap.ListenMapping(mMap, listenID))
                {
                    int previd = listenID;
                    listenID = 0;

                    UpdateDetails(previd);
                }
            }
        }

        private void frmG27_Shown(object sender, EventArgs e)
        {

        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Only the OK button passes the edited map back to the mapper through SetMapping.
            mJoyMap.SetMapping(mMap);
        }
    }
}
