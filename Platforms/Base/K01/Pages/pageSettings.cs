using PlatformCommon.Interface;

namespace Platforms.Base.K01.Pages
{
    /// <summary>
    /// The platform's settings: the page PlatformCommon.Pages.pageSettingsCommon serves K01 and TurnBox with.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class pageSettings : PlatformCommon.Pages.pageSettingsCommon
    {
        public pageSettings(IPlatform platform)
            : base(platform)
        {
        }
    }
}
