/*
 * Runs whole searches against a directory on localhost:3890 and checks the tree they build, plus
 * helpers the other test classes share. Find reaches a form's parts, and Pump spins the message
 * loop until a condition holds. OpenDirectoryConnections lets a test confirm that a search closes
 * its connection.
 */
using System;
using System.DirectoryServices;
using System.IO;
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
            // Depth first: each child is tested before its own descendants, and the first match in
            // Controls order wins. Returns null when nothing matches.
            T found = c as T ?? Find<T>(c);
            if (found != null) return found;
        }
        return null;
    }

    internal static void Pump(Func<bool> done)
    {
        // Processes pending window messages on this thread for up to 30 seconds. The final assert
        // fails the test if the condition never came true.
        DateTime end = DateTime.Now.AddSeconds(30);
        while (!done() && DateTime.Now < end) Application.DoEvents();
        Assert.True(done());
    }

    // Established connections to the stand-in's port, 3890 (0F32), in Linux's table.
    static int OpenDirectoryConnections()
    {
        // Splitting on a null array splits on whitespace. Field 2 is the remote address and field
        // 3 the state, so the count covers links to the directory port. The header row never
        // matches.
        return File.ReadAllLines("/proc/net/tcp").Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            .Count(f => f[2].EndsWith(":0F32") && f[3] == "01");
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
            ActiveDirectorySearcher searcher = (ActiveDirectorySearcher)Find<PropertyGrid>(form).SelectedObject;
            searcher.Domain = Domain;
            int open = OpenDirectoryConnections();

            form.Menu.MenuItems[0].MenuItems[0].PerformClick();
            Pump(() => status.Text == "Ready." && tree.Nodes.Count > 0);

            // The search closes its connection to the directory.
            Assert.Equal(open, OpenDirectoryConnections());
            // The grid's Account logs in as Domain\Account, in the grid and in the search.
            foreach (DirectoryEntry root in new[] { searcher.SearchRoot, ((DirectorySearcher)searcher).SearchRoot })
                Assert.Equal(Domain + @"\searchuser", root.Username);

            // Names are lower-cased and sorted, so neither case nor result order affects the
            // comparison.
            string[] names = tree.Nodes.Cast<TreeNode>().Select(n => n.Text.ToLower()).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "cn=srv01", "cn=ws01", "cn=ws02" }, names);
            foreach (TreeNode node in tree.Nodes)
                Assert.Equal(new[] { "Description", "Properties", "Children" },
                    node.Nodes.Cast<TreeNode>().Select(n => n.Text.StartsWith("<ERROR>") ? "Description" : n.Text));
            // Nodes[1] is the Properties node; the description property holds one child node per
            // value.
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
            // With a cap of 2, the Children node of ws01's grandchild module reports the cap
            // instead of listing part. With -1, the search reaches part, whose Children node keeps
            // its plain label.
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
