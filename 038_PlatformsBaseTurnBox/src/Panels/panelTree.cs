using System.Linq;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.Interface;

namespace Platforms.Base.TurnBox.Panels
{
    /// <summary>
    /// The platform's pages as a tree; choosing one brings up that page (the window's tab of the
    /// same key).
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class panelTree : UserControl
    {
        IPlatform _platform;
        TreeView treePages = new TreeView();

        public panelTree(IPlatform platform)
        {
            _platform = platform;
            PageManager pages = (PageManager)platform.GetObject("Page");

            treePages.Dock = DockStyle.Fill;
            treePages.HideSelection = false;
            TreeNode root = treePages.Nodes.Add(platform.Description.Variant);
            foreach (PageItem item in pages.Items)
                root.Nodes.Add(item.Key, item.Text);
            root.Expand();
            treePages.AfterSelect += treePages_AfterSelect;
            Controls.Add(treePages);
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
