/*
 * A tree view control that, when it is constructed, replaces its ImageList with one holding
 * eighteen icons read from resources associated with this type. The icons come in six groups of
 * three: a base icon, then its Error variant, then its Active variant. Code that sets a node's
 * ImageIndex relies on this order. The index is the group number times three plus the variant, so
 * PSError is 1*3+1 = 4 and VS is 5*3+0 = 15.
 */
namespace Ads {
    using System.Windows.Forms;
    using System.DirectoryServices;

    public class SearchResultsTreeView : System.Windows.Forms.TreeView {
        /// <summary>
        /// Nothing is ever added to this container because InitializeComponent is empty, so it
        /// stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.Container components = null;
        public SearchResultsTreeView() {
            InitializeComponent();
            // Runs after InitializeComponent, so the ImageList built here is the one the control
            // keeps.
            LoadIcons();
        }
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
        }
        private void LoadIcons() {
            System.Resources.ResourceManager res;

            // A type-based ResourceManager looks up resources named after the type's full name,
            // Ads.SearchResultsTreeView.
            res = new System.Resources.ResourceManager(typeof(Ads.SearchResultsTreeView));
            // A fresh list means the indices always start at 0, whatever ImageList the control had
            // before.
            this.ImageList = new System.Windows.Forms.ImageList();
            // The order of these Add calls fixes each icon's index, so inserting or moving a line
            // shifts the index of every icon after it.
            this.ImageList.Images.Add((System.Drawing.Icon)(res.GetObject("DE.ico")));
            this.ImageList.Images.Add((System.Drawing.Icon)(res.GetObject("DEError.ico")));
            this.ImageList.Images.Add((System.Drawing.Icon)(res.GetObject("DEActive.ico")));
            this.ImageList.Images.Add((System.Drawing.Icon)(res.GetObject("PS.ico")));
            this.ImageList.Images.Add((System.Drawing.Icon)(res.GetObject("PSError.ico")));
            this.ImageList.Images.Add((System.Drawing.Icon)(res.GetObject("PSActive.ico")));
            this.ImageList.Images.Add((System.Drawing.Icon)(res.GetObject("CH.ico")));
            this.ImageList.Images.Add((System.Drawing.Icon)(res.GetObject("CHError.ico")));
            this.ImageList.Images.Add((System.Drawing.Icon)(res.GetObject("CHActive.ico")));
            this.ImageList.Images.Add((System.Drawing.Icon)(res.GetObject("DS.ico")));
            this.ImageList.Images.Add((System.Drawing.Icon)(res.GetObject("DSError.ico")));
            this.ImageList.Images.Add((System.Drawing.Icon)(res.GetObject("DSActive.ico")));
            this.ImageList.Images.Add((System.Drawing.Icon)(res.GetObject("VL.ico")));
            this.ImageList.Images.Add((System.Drawing.Icon)(res.GetObject("VLError.ico")));
            this.ImageList.Images.Add((System.Drawing.Icon)(res.GetObject("VLActive.ico")));
            this.ImageList.Images.Add((System.Drawing.Icon)(res.GetObject("VS.ico")));
            this.ImageList.Images.Add((System.Drawing.Icon)(res.GetObject("VSError.ico")));
            this.ImageList.Images.Add((System.Drawing.Icon)(res.GetObject("VSActive.ico")));
        }
    }
}
