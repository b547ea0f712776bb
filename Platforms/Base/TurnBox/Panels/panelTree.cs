using PlatformCommon.Interface;

namespace Platforms.Base.TurnBox.Panels
{
    /// <summary>
    /// The pages to pick from: the panel PlatformCommon.Pages.panelTreeCommon serves K01 and TurnBox with.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class panelTree : PlatformCommon.Pages.panelTreeCommon
    {
        public panelTree(IPlatform platform)
            : base(platform)
        {
        }
    }
}
