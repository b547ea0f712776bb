namespace MSFS2020
{
    /// <summary>
    /// The module's options page: it shows the connection status the telemetry reports.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class Options : PlatformCommon.Controls.StatusPanel
    {
    }
}
