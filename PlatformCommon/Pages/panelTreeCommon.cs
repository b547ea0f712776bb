using System.Linq;
using System.Windows.Forms;
using PlatformCommon.Interface;

namespace PlatformCommon.Pages
{
    /// <summary>
    /// The platform's pages (its PageManager) as a tree to pick from; picking one brings up that
    /// page (the window's tab of the same key). K01 and TurnBox name this panel panelTree.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class panelTreeCommon : UserControl
    {
        public panelTreeCommon(IPlatform platform)
        {
            InitializeComponent();

            PageManager pages = (PageManager)platform.GetObject("Page");
            TreeNode root = treePages.Nodes.Add(platform.Description.Variant);
            foreach (PageItem item in pages.Items)
                root.Nodes.Add(item.Key, item.Text);
            root.Expand();

            Utilities.FixChildControls(this);
        }

        private void treePages_AfterSelect(object sender, TreeViewEventArgs e)
        {
            Form form = FindForm();
            if (form == null || e.Node.Name == "")
                return;
            TabPage page = form.Controls.Find(e.Node.Name, true).OfType<TabPage>().FirstOrDefault();
            if (page != null)
                ((TabControl)page.Parent).SelectedTab = page;
        }
    }
}
