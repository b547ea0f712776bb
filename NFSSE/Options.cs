/*
 * Provides an empty options panel for the host, hidden from the designer toolbox, laid out by
 * InitializeComponent.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace NFSSE
{
    [DesignTimeVisible(false)]
    public partial class Options : UserControl
    {
		private string Data;
		
        public Options()
        {
            InitializeComponent();
        }
    }
}
