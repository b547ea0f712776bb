namespace Cyberpunk2077
{
    /// <summary>
    /// The module's options page: it shows the status text the telemetry reports.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class Options : PlatformCommon.Controls.StatusPanel
    {
    }
}
