using System;
using System.Linq;
using System.Windows.Forms;
using Ads;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs against the directory stand-in of stubs/directory (start.sh), under Xvfb.
public class SearchTests
{
    public const string Domain = "localhost:3890";

    internal static T Find<T>(Control parent) where T : Control
    {
        foreach (Control c in parent.Controls)
        {
            T found = c as T ?? Find<T>(c);
            if (found != null) return found;
        }
        return null;
    }

    internal static void Pump(Func<bool> done)
    {
        DateTime end = DateTime.Now.AddSeconds(30);
        while (!done() && DateTime.Now < end) Application.DoEvents();
        Assert.True(done());
    }

    [Fact]
    public void StartSearchFromFileMenuListsTheComputers()
    {
        using (MainForm form = new MainForm())
        {
            form.Show();
            TreeView tree = Find<SearchResultsTreeView>(form);
            StatusBar status = Find<StatusBar>(form);
            Assert.NotNull(form.Icon);
            Assert.Equal(18, tree.ImageList.Images.Count);
            ((ActiveDirectorySearcher)Find<PropertyGrid>(form).SelectedObject).Domain = Domain;

            form.Menu.MenuItems[0].MenuItems[0].PerformClick();
            Pump(() => status.Text == "Ready." && tree.Nodes.Count > 0);

            string[] names = tree.Nodes.Cast<TreeNode>().Select(n => n.Text.ToLower()).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "cn=srv01", "cn=ws01", "cn=ws02" }, names);
            foreach (TreeNode node in tree.Nodes)
                Assert.Equal(new[] { "Description", "Properties", "Children" },
                    node.Nodes.Cast<TreeNode>().Select(n => n.Text.StartsWith("<ERROR>") ? "Description" : n.Text));
            TreeNode description = tree.Nodes.Cast<TreeNode>().Single(n => n.Text.ToLower() == "cn=ws01")
                .Nodes[1].Nodes.Cast<TreeNode>().Single(n => n.Text == "description");
            Assert.Equal(new[] { "Workstation", "Second floor" }, description.Nodes.Cast<TreeNode>().Select(n => n.Text));
        }
    }

    static TreeNode Child(TreeNode entry, string name)
    {
        return entry.Nodes[2].Nodes.Cast<TreeNode>().Single(n => n.Text.ToLower() == name);
    }

    [Fact]
    public void NestingCapMarksTheLevelBeyondIt()
    {
        using (MainForm form = new MainForm())
        {
            form.Show();
            ActiveDirectorySearcher searcher = (ActiveDirectorySearcher)Find<PropertyGrid>(form).SelectedObject;
            searcher.Domain = Domain;
            searcher.NestedLevelsToExploreQuantity = 2;
            TreeNode ws01 = searcher.Search().Single(n => n.Text.ToLower() == "cn=ws01");
            Assert.Equal("Children: max. nested level reached", Child(Child(ws01, "cn=service"), "cn=module").Nodes[2].Text);

            searcher.NestedLevelsToExploreQuantity = -1;
            ws01 = searcher.Search().Single(n => n.Text.ToLower() == "cn=ws01");
            TreeNode part = Child(Child(Child(ws01, "cn=service"), "cn=module"), "cn=part");
            Assert.Equal("Children", part.Nodes[2].Text);
        }
    }
}
