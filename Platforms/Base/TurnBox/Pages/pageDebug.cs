using PlatformCommon.Interface;

namespace Platforms.Base.TurnBox.Pages
{
    /// <summary>
    /// The poll tasks' timing and the log: the page PlatformCommon.Pages.pageDebugCommon serves K01 and TurnBox with.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class pageDebug : PlatformCommon.Pages.pageDebugCommon
    {
        public pageDebug(IPlatform platform)
            : base(platform)
        {
        }
    }
}
