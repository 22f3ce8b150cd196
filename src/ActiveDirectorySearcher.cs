/*
 * Searches an Active Directory domain and turns every matching entry into a Windows Forms tree.
 * Each result node gets a Description branch, a Properties branch listing every value, and a
 * Children branch built by recursing into child entries down to a configurable depth. Every setter
 * for the domain, account, password and authentication type rebuilds the base searcher's root
 * entry, and Search rebuilds it once more just before querying. Progress text goes out through the
 * SearchInfo event as each entry is built. Failures while reading an entry become "<ERROR>" nodes,
 * while a failing query propagates out of Search.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.DirectoryServices;
using System.Runtime.CompilerServices;

namespace Ads
{
	/// <summary>
	/// Summary description for ActiveDirectorySearcher.
	/// </summary>
	[DefaultProperty("Domain")]
	public class ActiveDirectorySearcher : DirectorySearcher
	{
        #region Constructor
        public ActiveDirectorySearcher() : base()
        {
            // The default filter limits results to computer objects; the inherited Filter property
            // can replace it.
            Filter = "(objectCategory=computer)";
            // -1 means no depth limit. The check in GetChildrenOfDirectoryEntry applies only to
            // values above zero, so 0 also means unlimited.
            intNestedLevelCount = -1;
        }
        #endregion Constructor

        #region Search info event
		/// <summary>
		/// Handlers receive a short, human-readable progress message.
		/// </summary>
		public delegate void SearchInfoEventHandler(string info);

        public event SearchInfoEventHandler SearchInfo;
        /// <summary>
        /// Calls the handlers synchronously on the thread that runs Search; with no subscribers the
        /// message is dropped.
        /// </summary>
        private void RaiseSearchInfoEvent(string info)
        {
            if (SearchInfo != null)
            {
                SearchInfo(info);
            }
        }
        #endregion Search info event
        #region Properties
        /// <summary>
        /// Connection settings. Each one is written only through its property, so SetSearchRoot
        /// runs after every change.
        /// </summary>
        string strDomain;
        string strAccount;
        string strPassword;
        AuthenticationTypes atAuthType;
        int intNestedLevelCount;

        /// <summary>
        /// Hides the base property. The getter builds a new entry on every read and always passes
        /// the domain-qualified account and password, even when no account is set; it does not
        /// return what SetSearchRoot stored in the base. ReadOnly keeps the property grid from
        /// editing it.
        /// </summary>
        [ReadOnly(true)]
        [Description("Path to search")]
        [Category("System")]
        public new DirectoryEntry SearchRoot
        {
            get
            {
                return new DirectoryEntry(
                    string.Format("LDAP://{0}", strDomain),
                    string.Format("{0}\\{1}", strDomain, strAccount),
                    strPassword, atAuthType);
            }
        }

        void SetSearchRoot()
        {
            if (strAccount != null && strAccount.Trim() != string.Empty)
            {
                base.SearchRoot = new DirectoryEntry(
                    string.Format("LDAP://{0}", strDomain),
                    string.Format("{0}\\{1}", strDomain, strAccount),
                    strPassword, atAuthType);
            }
            else
            {
                base.SearchRoot = new DirectoryEntry(
                    string.Format("LDAP://{0}", strDomain));
            }
        }

        /// <summary>
        /// Each of these four setters stores its value and rebuilds the root at once, so the
        /// settings can be changed in any order.
        /// </summary>
        [Category("Domain Definition")]
        [Description("Domain to search")]
        public string Domain
        {
            get { return strDomain; }
            set
            {
                strDomain = value;
                SetSearchRoot();
            }
        }

        [Category("Domain Definition")]
        [Description("Authentication type")]
        [DefaultValue(AuthenticationTypes.None)]
        public AuthenticationTypes AuthenticationType
        {
            get { return atAuthType; }
            set
            {
                atAuthType = value;
                SetSearchRoot();
            }
        }

        [Category("Logging Settings")]
        [Description("Account in domain to login to")]
        public string Account
        {
            get { return strAccount; }
            set
            {
                strAccount = value;
                SetSearchRoot();
            }
        }

        [Category("Logging Settings")]
        [Description("Password to login to account in domain")]
        [DefaultValue("")]
        public string Password
        {
            get { return strPassword; }
            set
            {
                strPassword = value;
                SetSearchRoot();
            }
        }

        /// <summary>
        /// Read only by GetChildrenOfDirectoryEntry; changing it does not rebuild the root entry.
        /// </summary>
        [Description("Nested levels to explore quantity. Set it to -1 to explore all available.")]
        [Category("Explore Settings")]
        [DefaultValue(-1)]
        public int NestedLevelsToExploreQuantity
        {
            get { return intNestedLevelCount; }
            set { intNestedLevelCount = value; }
        }
        #endregion Properties

        #region Directory entry info gathering
        /// <summary>
        /// Builds the Children branch for an entry found at currentLevel, calling
        /// GetNodeFromDirectoryEntry with level + 1 for each child. Any exception while listing
        /// children collapses the whole branch into one error node, so a single unreadable
        /// container does not abort the search.
        /// </summary>
        TreeNode GetChildrenOfDirectoryEntry(DirectoryEntry cde, int currentLevel)
        {
            try
            {
                // Example with a limit of 2: a search result is at level 0, so its children are
                // built at level 1 and its grandchildren at level 2. When a grandchild asks for
                // its own children, 2 >= 2 holds and it gets this placeholder node instead.
                if (intNestedLevelCount > 0 && currentLevel >= intNestedLevelCount)
                {
                    return new TreeNode(
                        "Children: max. nested level reached", 7, 8);
                }
                TreeNode tn = new TreeNode("Children", 6, 8);

                // Gather all children info
                foreach (DirectoryEntry child in cde.Children)
                    tn.Nodes.Add(GetNodeFromDirectoryEntry(child, currentLevel + 1));

                return tn;
            }
            catch (Exception y)
            {
                return new TreeNode("<ERROR> " + y.Message, 7, 7);
            }
        }
        /// <summary>
        /// Builds a fixed list of identity fields for the entry. The password is never read back
        /// and is always shown as unavailable. Null text values are listed as &lt;NULL&gt; with
        /// image index 13 instead of 12, so missing values can be told apart.
        /// </summary>
        TreeNode GetDescriptionOfDirectoryEntry(DirectoryEntry de)
        {
            try
            {
                TreeNode tn = new TreeNode("Description", 9, 11);

                {

                    if (de.NativeGuid != null)
                    {
                        tn.Nodes.Add(new TreeNode(
                            "Native GUID: " + de.NativeGuid,
                            12, 14));
                    }
                    else
                    {
                        tn.Nodes.Add(new TreeNode(
                            "Native GUID: <NULL>",
                            13, 14));
                    }

                    // Guid is a value type, so it is always printed without a null check.
                    tn.Nodes.Add(new TreeNode(
                        "GUID: " + de.Guid.ToString(),
                        12, 14));

                    tn.Nodes.Add(new TreeNode(
                        "Authentication Type: " + de.AuthenticationType.ToString(),
                        12, 14));

                    tn.Nodes.Add(new TreeNode(
                        "Password: <UNAVAILABLE>",
                        13, 14));

                    if (de.Path != null)
                    {
                        tn.Nodes.Add(new TreeNode(
                            "Path: " + de.Path,
                            12, 14));
                    }
                    else
                    {
                        tn.Nodes.Add(new TreeNode(
                            "Path: <NULL>",
                            13, 14));
                    }

                    if (de.SchemaClassName != null)
                    {
                        tn.Nodes.Add(new TreeNode(
                            "Schema Class Name: " + de.SchemaClassName,
                            12, 14));
                    }
                    else
                    {
                        tn.Nodes.Add(new TreeNode(
                            "Schema Class Name: <NULL>",
                            13, 14));
                    }

                    if (de.Username != null)
                    {
                        tn.Nodes.Add(new TreeNode(
                            "User Name: " + de.Username,
                            12, 14));
                    }
                    else
                    {
                        tn.Nodes.Add(new TreeNode(
                            "User Name: <NULL>",
                            13, 14));
                    }

                    // Site is an ISite, so its Name is printed rather than the object itself.
                    if (de.Site != null)
                    {
                        tn.Nodes.Add(new TreeNode(
                            "Site: " + de.Site.Name,
                            12, 14));
                    }
                    else
                    {
                        tn.Nodes.Add(new TreeNode(
                            "Site: <NULL>",
                            13, 14));
                    }
                }

                return tn;
            }
            catch (Exception y)
            {
                return new TreeNode("<ERROR> " + y.Message, 13, 13);
            }
        }
        /// <summary>
        /// Lists each property name in the order the property collection returns it, with one child
        /// node for each of its values.
        /// </summary>
        TreeNode GetPropertiesFromDirectoryEntry(DirectoryEntry de)
        {
            try
            {
                TreeNode root = new TreeNode("Properties", 3, 5);

                // Gather all properties of current entry
                foreach (string PropertyName in de.Properties.PropertyNames)
                {
                    TreeNode PropertyNode;
                    {
                        // Each property has its own try: a value that fails to read replaces only
                        // that property with an error node, and the loop carries on with the rest.
                        try
                        {
                            PropertyNode = new TreeNode(PropertyName, 15, 17);

                            foreach (object PropertyValue in de.Properties[PropertyName])
                            {
                                // Multi-valued properties get one child per value, each shown
                                // through ToString.
                                PropertyNode.Nodes.Add(new TreeNode(
                                    PropertyValue.ToString(), 12, 14));
                            }
                        }
                        catch (Exception g)
                        {
                            PropertyNode = new TreeNode(PropertyName + ": <ERROR>: " + g.Message, 16, 16);
                        }
                    }
                    root.Nodes.Add(PropertyNode);
                }

                return root;
            }
            catch (Exception y)
            {
                return new TreeNode("<ERROR> " + y.Message, 4, 4);
            }
        }
        /// <summary>
        /// Builds the complete subtree for one entry: the name node, then Description, Properties
        /// and Children in that order, with a progress message before and after. currentLevel is 0
        /// for search results and is passed unchanged to the children builder, which adds one for
        /// each child.
        /// </summary>
        TreeNode GetNodeFromDirectoryEntry(DirectoryEntry de, int currentLevel)
        {
            try
            {
                // A null name still yields a labelled node and a readable progress message.
                string strName = (de.Name == null) ? "<UNNAMED>" : de.Name;
                RaiseSearchInfoEvent("Creating " + strName + " entry...");

                // Create new node
                TreeNode tn = new TreeNode(strName, 0, 2);

                // Add directory entry description
                tn.Nodes.Add(GetDescriptionOfDirectoryEntry(de));

                // Add directory entry properties
                tn.Nodes.Add(GetPropertiesFromDirectoryEntry(de));

                // Add directory entry children
                tn.Nodes.Add(GetChildrenOfDirectoryEntry(de, currentLevel));

                // set complete
                RaiseSearchInfoEvent(strName + " added.");
                return tn;
            }
            catch (Exception y)
            {
                // An error here reduces the entry's whole subtree to one error node, and the
                // "added" progress message is not raised.
                return new TreeNode("<ERROR> " + y.Message, 1, 1);
            }
        }
        #endregion Directory entry info gathering

        #region Search invoker
        /// <summary>
        /// Runs the query and returns one top-level node per result, in result order; an empty
        /// result gives a zero-length array. Exceptions from FindAll are not caught here and reach
        /// the caller. Every SearchInfo message is raised on the calling thread before this
        /// returns.
        /// </summary>
        public TreeNode[] Search()
        {
            RaiseSearchInfoEvent("Initializing...");

            // Parse entry point
            ArrayList ParsedNodes = new ArrayList();

            // Get search nodes
            SetSearchRoot();
            RaiseSearchInfoEvent("Starting search...");
            // The using block disposes the result collection only after every entry has been
            // turned into a node and released.
            using (SearchResultCollection resultsCollection = base.FindAll())
            {
                RaiseSearchInfoEvent("Creating search results...");

                // Get all entries
                ArrayList ResultEntries = new ArrayList();
                foreach (SearchResult srResult in resultsCollection)
                {
                    // Kept in ResultEntries so it can be disposed after the loop.
                    DirectoryEntry deResult = srResult.GetDirectoryEntry();
                    ResultEntries.Add(deResult);
                    ParsedNodes.Add(GetNodeFromDirectoryEntry(deResult, 0));
                }

                // Entries of one search may share a connection, so none is closed before all are read.
                foreach (DirectoryEntry deResult in ResultEntries)
                    deResult.Dispose();
            }
            RaiseSearchInfoEvent("Search complete.");

            // ArrayList.ToArray with the element type produces a typed TreeNode array.
            return (TreeNode[])ParsedNodes.ToArray(typeof(TreeNode));
        }
        #endregion Search invoker
    }
}
