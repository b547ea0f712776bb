using System.Drawing;
using System.Windows.Forms;

namespace PlatformCommon.Controls
{
    /// <summary>
    /// The split container the pages lay out with: the splitter's colour, whether it can be moved
    /// and the margin around the panels are properties of their own.
    /// </summary>
    public class SplitContainerEx : SplitContainer
    {
        public int SplitterBorderWidth { get; set; }
        public bool SplitterDelayResize { get; set; }
        public int SplitterDelayResizeInterval { get; set; }

        public Color SplitterColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        public bool SplitterDisabled
        {
            get { return IsSplitterFixed; }
            set { IsSplitterFixed = value; }
        }

        public Padding SplitterMargin
        {
            get { return Padding; }
            set { Padding = value; }
        }
    }
}
