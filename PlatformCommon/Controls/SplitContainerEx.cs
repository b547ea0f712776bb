using System.Windows.Forms;

namespace PlatformCommon.Controls
{
    /// <summary>
    /// The split container the pages lay out with (the Data page's list over its details).
    /// </summary>
    public class SplitContainerEx : SplitContainer
    {
    }
}
