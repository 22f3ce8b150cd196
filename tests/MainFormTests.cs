/*
 * Drives the main window's menus by clicking items in code and checks how the results tree and the
 * window respond. The context-menu test builds its own three-level tree and traces expand and
 * collapse, first with no selection and then with one. The failure test points the searcher at a
 * port with no server and closes the resulting error box from a timer. The exit test checks that
 * File, Exit disposes the form.
 */
using System.Windows.Forms;
using Ads;
using Xunit;

public class MainFormTests
{
    [Fact]
    public void ResultContextMenuExpandsAndCollapses()
    {
        using (MainForm form = new MainForm())
        {
            form.Show();
            TreeView tree = SearchTests.Find<SearchResultsTreeView>(form);
            TreeNode root = tree.Nodes.Add("root");
            TreeNode child = root.Nodes.Add("child");
            child.Nodes.Add("grandchild");
            Menu.MenuItemCollection items = tree.ContextMenu.MenuItems;
            MenuItem expandSelected = items[0], expandRecursive = items[1], expandAll = items[2],
                collapseAll = items[4], collapseSelected = items[5];

            // With nothing selected, the two selection-based expand items and Collapse Selected
            // must leave the tree alone. Expand All and Collapse All still act on every node.
            tree.SelectedNode = null;
            expandSelected.PerformClick();
            expandRecursive.PerformClick();
            Assert.False(root.IsExpanded);
            expandAll.PerformClick();
            collapseSelected.PerformClick();
            Assert.True(root.IsExpanded && child.IsExpanded);
            collapseAll.PerformClick();
            Assert.False(root.IsExpanded || child.IsExpanded);

            // With root selected, the plain expand opens only root, while the recursive one opens
            // both root and child.
            tree.SelectedNode = root;
            expandSelected.PerformClick();
            Assert.True(root.IsExpanded);
            Assert.False(child.IsExpanded);
            collapseSelected.PerformClick();
            Assert.False(root.IsExpanded);
            expandRecursive.PerformClick();
            Assert.True(root.IsExpanded && child.IsExpanded);
        }
    }

    [Fact]
    public void FailedSearchShowsTheErrorBoxAndReturnsToReady()
    {
        using (MainForm form = new MainForm())
        {
            form.Show();
            TreeView tree = SearchTests.Find<SearchResultsTreeView>(form);
            StatusBar status = SearchTests.Find<StatusBar>(form);
            PropertyGrid grid = SearchTests.Find<PropertyGrid>(form);
            ((ActiveDirectorySearcher)grid.SelectedObject).Domain = "localhost:1";
            string box = null;
            // Every 100 ms, looks for any form other than the main one, records its title and
            // closes it, so the failed search can run on to Ready.
            Timer closer = new Timer { Interval = 100 };
            closer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                    if (open != form)
                    {
                        // A box on the search thread disables the form from there; the grid then
                        // reads the searcher off its thread, which kills the program under Mono.
                        box = open.InvokeRequired ? "shown on the search thread" : open.Text;
                        open.BeginInvoke(new MethodInvoker(open.Close));
                        break;
                    }
            };
            closer.Start();

            form.Menu.MenuItems[0].MenuItems[0].PerformClick();
            SearchTests.Pump(() => box != null && status.Text == "Ready.");
            closer.Stop();

            Assert.EndsWith("Critical Error", box);
            Assert.Empty(tree.Nodes);
        }
    }

    [Fact]
    public void ExitFromFileMenuClosesTheWindow()
    {
        // The form is not in a using block, since Exit is expected to dispose it.
        MainForm form = new MainForm();
        form.Show();
        form.Menu.MenuItems[0].MenuItems[2].PerformClick();
        Assert.True(form.IsDisposed);
    }
}
