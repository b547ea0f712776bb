using System.Windows.Forms;

namespace MSFS {
  /// <summary>
  /// The module's options page, which GetObject("OPTIONS") hands to the host. The module keeps no
  /// settings, so the page holds no controls.
  /// </summary>
  [System.ComponentModel.DesignTimeVisible(false)]
  public class Options : UserControl {
  }
}
