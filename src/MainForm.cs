/*
 * Main window: a property grid on the left edits the searcher's settings, and a tree view on the
 * right shows the results. Start Search clears the tree and starts the runner. The runner's events
 * arrive on the search thread, so status text, result nodes and error boxes are all passed to the
 * form's thread with Invoke. Context-menu items expand or collapse the result tree, and closing
 * during a running search asks for confirmation.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.DirectoryServices;

namespace Ads
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public partial class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.StatusBar sbStatus;
		private System.Windows.Forms.Panel pnlSettings;
		private System.Windows.Forms.Splitter spMover;
		private System.Windows.Forms.Panel pnlResults;
		private System.Windows.Forms.MainMenu mmMenu;
		private System.Windows.Forms.ContextMenu cmMenu;
		private System.Windows.Forms.PropertyGrid pgSettings;
		private SearchResultsTreeView srtvResults;
		private System.Windows.Forms.MenuItem miFile;
		private System.Windows.Forms.MenuItem miExit;
		private System.Windows.Forms.MenuItem miHelp;
		private System.Windows.Forms.MenuItem miAbout;
		/// <summary>
		/// Shown in the property grid and used as the runner's Searcher, so settings edited in the
		/// grid apply to the next search.
		/// </summary>
		private ActiveDirectorySearcher adsSearcher;
		private System.Windows.Forms.MenuItem miSeparatorSearchExit;
		private System.Windows.Forms.MenuItem miStartSearch;
		private System.Windows.Forms.MenuItem cmiStartSearch;
		private System.Windows.Forms.MenuItem cmiSeparatorSearchExit;
		private System.Windows.Forms.MenuItem cmiExit;
		private System.Windows.Forms.MenuItem cmiSeparatorAboutSearch;
		private System.Windows.Forms.MenuItem cmiAbout;
		/// <summary>
		/// Runs searches and raises the start, progress, error and completion events handled below.
		/// </summary>
		private SearchRunner srAdsSearchRunner;
        private System.Windows.Forms.MenuItem cmiExpandAll;
        private System.Windows.Forms.MenuItem cmiExpandSelected;
        private System.Windows.Forms.ContextMenu cmResultActions;
        private System.Windows.Forms.MenuItem cmiSeparatorExpandCollapse;
        private System.Windows.Forms.MenuItem cmiCollapseAll;
        private System.Windows.Forms.MenuItem cmiCollapseSelected;
        private System.Windows.Forms.MenuItem cmiExpandSelectedRecursive;
        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Set after InitializeComponent, which assigns its own caption; the reverse order
			// would leave that caption in place.
			Text = AdsMain.Name;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
            this.sbStatus = new System.Windows.Forms.StatusBar();
            this.pnlSettings = new System.Windows.Forms.Panel();
            this.pgSettings = new System.Windows.Forms.PropertyGrid();
            this.adsSearcher = new Ads.ActiveDirectorySearcher();
            this.spMover = new System.Windows.Forms.Splitter();
            this.pnlResults = new System.Windows.Forms.Panel();
            this.srtvResults = new Ads.SearchResultsTreeView();
            this.cmResultActions = new System.Windows.Forms.ContextMenu();
            this.cmiExpandSelected = new System.Windows.Forms.MenuItem();
            this.cmiExpandSelectedRecursive = new System.Windows.Forms.MenuItem();
            this.cmiExpandAll = new System.Windows.Forms.MenuItem();
            this.cmiSeparatorExpandCollapse = new System.Windows.Forms.MenuItem();
            this.cmiCollapseAll = new System.Windows.Forms.MenuItem();
            this.cmiCollapseSelected = new System.Windows.Forms.MenuItem();
            this.mmMenu = new System.Windows.Forms.MainMenu();
            this.miFile = new System.Windows.Forms.MenuItem();
            this.miStartSearch = new System.Windows.Forms.MenuItem();
            this.miSeparatorSearchExit = new System.Windows.Forms.MenuItem();
            this.miExit = new System.Windows.Forms.MenuItem();
            this.miHelp = new System.Windows.Forms.MenuItem();
            this.miAbout = new System.Windows.Forms.MenuItem();
            this.cmMenu = new System.Windows.Forms.ContextMenu();
            this.cmiAbout = new System.Windows.Forms.MenuItem();
            this.cmiSeparatorAboutSearch = new System.Windows.Forms.MenuItem();
            this.cmiStartSearch = new System.Windows.Forms.MenuItem();
            this.cmiSeparatorSearchExit = new System.Windows.Forms.MenuItem();
            this.cmiExit = new System.Windows.Forms.MenuItem();
            this.srAdsSearchRunner = new Ads.SearchRunner();
            this.pnlSettings.SuspendLayout();
            this.pnlResults.SuspendLayout();
            this.SuspendLayout();
            // 
            // sbStatus
            // 
            this.sbStatus.Location = new System.Drawing.Point(0, 432);
            this.sbStatus.Name = "sbStatus";
            this.sbStatus.Size = new System.Drawing.Size(624, 22);
            this.sbStatus.TabIndex = 0;
            // 
            // pnlSettings
            // 
            this.pnlSettings.Controls.Add(this.pgSettings);
            this.pnlSettings.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlSettings.Location = new System.Drawing.Point(0, 0);
            this.pnlSettings.Name = "pnlSettings";
            this.pnlSettings.Size = new System.Drawing.Size(224, 432);
            this.pnlSettings.TabIndex = 2;
            // 
            // pgSettings
            // 
            this.pgSettings.CommandsVisibleIfAvailable = true;
            this.pgSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pgSettings.LargeButtons = false;
            this.pgSettings.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.pgSettings.Location = new System.Drawing.Point(0, 0);
            this.pgSettings.Name = "pgSettings";
            this.pgSettings.SelectedObject = this.adsSearcher;
            this.pgSettings.Size = new System.Drawing.Size(224, 432);
            this.pgSettings.TabIndex = 0;
            this.pgSettings.Text = "PropertyGrid";
            this.pgSettings.ViewBackColor = System.Drawing.SystemColors.Window;
            this.pgSettings.ViewForeColor = System.Drawing.SystemColors.WindowText;
            // 
            // adsSearcher
            // 
            this.adsSearcher.Account = "searchuser";
            this.adsSearcher.Domain = "EXAMPLEDOMAIN";
            this.adsSearcher.Filter = "(objectCategory=computer)";
            this.adsSearcher.Password = null;
            // 
            // spMover
            // 
            this.spMover.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.spMover.Location = new System.Drawing.Point(224, 0);
            this.spMover.Name = "spMover";
            this.spMover.Size = new System.Drawing.Size(3, 432);
            this.spMover.TabIndex = 3;
            this.spMover.TabStop = false;
            // 
            // pnlResults
            // 
            this.pnlResults.Controls.Add(this.srtvResults);
            this.pnlResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlResults.Location = new System.Drawing.Point(227, 0);
            this.pnlResults.Name = "pnlResults";
            this.pnlResults.Size = new System.Drawing.Size(397, 432);
            this.pnlResults.TabIndex = 4;
            // 
            // srtvResults
            // 
            this.srtvResults.ContextMenu = this.cmResultActions;
            this.srtvResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.srtvResults.Location = new System.Drawing.Point(0, 0);
            this.srtvResults.Name = "srtvResults";
            this.srtvResults.Size = new System.Drawing.Size(397, 432);
            this.srtvResults.TabIndex = 0;
            // 
            // cmResultActions
            // 
            this.cmResultActions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.cmiExpandSelected,
            this.cmiExpandSelectedRecursive,
            this.cmiExpandAll,
            this.cmiSeparatorExpandCollapse,
            this.cmiCollapseAll,
            this.cmiCollapseSelected});
            // 
            // cmiExpandSelected
            // 
            this.cmiExpandSelected.Index = 0;
            this.cmiExpandSelected.Text = "Expand Selected";
            this.cmiExpandSelected.Click += new System.EventHandler(this.cmiExpandSelected_Click);
            // 
            // cmiExpandSelectedRecursive
            // 
            this.cmiExpandSelectedRecursive.Index = 1;
            this.cmiExpandSelectedRecursive.Text = "Expand Selected (Recursive)";
            this.cmiExpandSelectedRecursive.Click += new System.EventHandler(this.cmiExpandSelectedRecursive_Click);
            // 
            // cmiExpandAll
            // 
            this.cmiExpandAll.Index = 2;
            this.cmiExpandAll.Text = "Expand All";
            this.cmiExpandAll.Click += new System.EventHandler(this.cmiExpandAll_Click);
            // 
            // cmiSeparatorExpandCollapse
            // 
            this.cmiSeparatorExpandCollapse.Index = 3;
            this.cmiSeparatorExpandCollapse.Text = "-";
            // 
            // cmiCollapseAll
            // 
            this.cmiCollapseAll.Index = 4;
            this.cmiCollapseAll.Text = "Collapse All";
            this.cmiCollapseAll.Click += new System.EventHandler(this.cmiCollapseAll_Click);
            // 
            // cmiCollapseSelected
            // 
            this.cmiCollapseSelected.Index = 5;
            this.cmiCollapseSelected.Text = "Collapse Selected";
            this.cmiCollapseSelected.Click += new System.EventHandler(this.cmiCollapseSelected_Click);
            // 
            // mmMenu
            // 
            this.mmMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miFile,
            this.miHelp});
            // 
            // miFile
            // 
            this.miFile.Index = 0;
            this.miFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miStartSearch,
            this.miSeparatorSearchExit,
            this.miExit});
            this.miFile.Text = "&File";
            // 
            // miStartSearch
            // 
            this.miStartSearch.Index = 0;
            this.miStartSearch.Text = "&Start Search";
            this.miStartSearch.Click += new System.EventHandler(this.miStartSearch_Click);
            // 
            // miSeparatorSearchExit
            // 
            this.miSeparatorSearchExit.Index = 1;
            this.miSeparatorSearchExit.Text = "-";
            // 
            // miExit
            // 
            this.miExit.Index = 2;
            this.miExit.Text = "E&xit";
            this.miExit.Click += new System.EventHandler(this.miExit_Click);
            // 
            // miHelp
            // 
            this.miHelp.Index = 1;
            this.miHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miAbout});
            this.miHelp.Text = "&Help";
            // 
            // miAbout
            // 
            this.miAbout.Index = 0;
            this.miAbout.Text = "&About";
            this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
            // 
            // cmMenu
            // 
            this.cmMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.cmiAbout,
            this.cmiSeparatorAboutSearch,
            this.cmiStartSearch,
            this.cmiSeparatorSearchExit,
            this.cmiExit});
            // 
            // cmiAbout
            // 
            this.cmiAbout.Index = 0;
            this.cmiAbout.Text = "About";
            this.cmiAbout.Click += new System.EventHandler(this.miAbout_Click);
            // 
            // cmiSeparatorAboutSearch
            // 
            this.cmiSeparatorAboutSearch.Index = 1;
            this.cmiSeparatorAboutSearch.Text = "-";
            // 
            // cmiStartSearch
            // 
            this.cmiStartSearch.Index = 2;
            this.cmiStartSearch.Text = "Start Search";
            this.cmiStartSearch.Click += new System.EventHandler(this.miStartSearch_Click);
            // 
            // cmiSeparatorSearchExit
            // 
            this.cmiSeparatorSearchExit.Index = 3;
            this.cmiSeparatorSearchExit.Text = "-";
            // 
            // cmiExit
            // 
            this.cmiExit.Index = 4;
            this.cmiExit.Text = "Exit";
            this.cmiExit.Click += new System.EventHandler(this.miExit_Click);
            // 
            // srAdsSearchRunner
            // 
            this.srAdsSearchRunner.Searcher = this.adsSearcher;
            this.srAdsSearchRunner.SearchError += new Ads.SearchRunner.SearchErrorEventHandler(this.srAdsSearchRunner_SearchError);
            this.srAdsSearchRunner.SearchInformationUpdate += new Ads.ActiveDirectorySearcher.SearchInfoEventHandler(this.srAdsSearchRunner_SearchInformationUpdate);
            this.srAdsSearchRunner.SearchComplete += new System.EventHandler(this.srAdsSearchRunner_SearchComplete);
            this.srAdsSearchRunner.SearchStart += new System.EventHandler(this.srAdsSearchRunner_SearchStart);
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(624, 454);
            this.ContextMenu = this.cmMenu;
            this.Controls.Add(this.pnlResults);
            this.Controls.Add(this.spMover);
            this.Controls.Add(this.pnlSettings);
            this.Controls.Add(this.sbStatus);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mmMenu;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MainForm";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.pnlSettings.ResumeLayout(false);
            this.pnlResults.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
        delegate void SetStatusInformationMethodInvoker(string info);
        /// <summary>
        /// Runs on the form's thread only, reached through SetStatus.
        /// </summary>
        void SetStatusInformation(string info)
        {
            sbStatus.Text = info;
        }
        /// <summary>
        /// Invoke runs SetStatusInformation on the status bar's thread and waits for it to finish,
        /// so this can be called from the search thread as well as from menu handlers.
        /// </summary>
        void SetStatus(string info)
        {
            sbStatus.Invoke(new SetStatusInformationMethodInvoker(SetStatusInformation), new object[] { info });
        }

		private void miExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void miAbout_Click(object sender, System.EventArgs e)
		{
			AdsMain.ShowAboutInfo();
		}

        /// <summary>
        /// Clears the previous results on the form's thread before the runner starts, so the tree
        /// never mixes two searches; new nodes come back through SearchComplete.
        /// </summary>
        private void miStartSearch_Click(object sender, System.EventArgs e)
		{
			SetStatus("Cleaning previous search results...");

			// Suspend layout
            srtvResults.SuspendLayout();

			// Clear results
            srtvResults.Nodes.Clear();

			// Resume layout
            srtvResults.ResumeLayout(false);

			// Start search
            srAdsSearchRunner.Start();
		}
        delegate void FillResultsTreeViewMethodInvoker(TreeNode[] nodes);
        void FillResultsTreeView(TreeNode[] nodes)
        {
            // Called on the search thread. After a failed search nodes is null and the tree
            // stays empty.
            if (nodes != null)
            {
                // AddRange runs on the tree's thread, and the search thread waits for it to
                // finish.
                srtvResults.Invoke(new FillResultsTreeViewMethodInvoker(srtvResults.Nodes.AddRange), new object[] { nodes });
            }
        }

        private void srAdsSearchRunner_SearchInformationUpdate(string info)
		{
            SetStatus(info);
        }
        private void srAdsSearchRunner_SearchStart(object sender, System.EventArgs e)
        {
            SetStatus("Search started...");
        }

        /// <summary>
        /// Results are added before the status reads Ready, and both steps go through Invoke.
        /// </summary>
        private void srAdsSearchRunner_SearchComplete(object sender, System.EventArgs e)
		{
            FillResultsTreeView(srAdsSearchRunner.Result);
			SetStatus("Ready.");
		}

        delegate void ShowExceptionMethodInvoker(string message, Exception x);
        private void srAdsSearchRunner_SearchError(SearchRunner sender, Exception x)
		{
            // Raised on the search thread; the box is shown on the form's thread, as the status is.
			Invoke(new ShowExceptionMethodInvoker(AdsMain.ShowException), new object[] { "Search failed.", x });
        }

        /// <summary>
        /// Does nothing without a selection; otherwise opens only one level of the selected node.
        /// </summary>
        private void cmiExpandSelected_Click(object sender, System.EventArgs e)
        {
            if (srtvResults.SelectedNode != null)
            {
                // Suspend layout
                srtvResults.SuspendLayout();

                // Expand
                srtvResults.SelectedNode.Expand();

                // Resume layout
                srtvResults.ResumeLayout(false);
            }
        }

        private void cmiExpandAll_Click(object sender, System.EventArgs e)
        {
            // Suspend layout
            srtvResults.SuspendLayout();

            // Expand
            srtvResults.ExpandAll();

            // Resume layout
            srtvResults.ResumeLayout(false);
        }

        private void cmiCollapseAll_Click(object sender, System.EventArgs e)
        {
            // Suspend layout
            srtvResults.SuspendLayout();

            // Collapse
            srtvResults.CollapseAll();

            // Resume layout
            srtvResults.ResumeLayout(false);
        }

        private void cmiCollapseSelected_Click(object sender, System.EventArgs e)
        {
            if (srtvResults.SelectedNode != null)
            {
                // Suspend layout
                srtvResults.SuspendLayout();

                // Collapse
                srtvResults.SelectedNode.Collapse();

                // Resume layout
                srtvResults.ResumeLayout(false);
            }
        }

        /// <summary>
        /// ExpandAll on the node opens every descendant, unlike Expand.
        /// </summary>
        private void cmiExpandSelectedRecursive_Click(object sender, System.EventArgs e)
        {
            if (srtvResults.SelectedNode != null)
            {
                // Suspend layout
                srtvResults.SuspendLayout();

                // Expand
                srtvResults.SelectedNode.ExpandAll();

                // Resume layout
                srtvResults.ResumeLayout(false);
            }
        }

        /// <summary>
        /// Asks only while the runner reports a search in progress. No is the default button and
        /// cancels the close, so the form and the search stay alive.
        /// </summary>
        private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (srAdsSearchRunner.IsStillSearching)
                if (MessageBox.Show("The search is not complete. Quit anyway?",
                    AdsMain.Name + " Quit Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    e.Cancel = true;
                }
        }

    }
}
