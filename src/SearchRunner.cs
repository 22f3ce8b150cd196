/*
 * Runs the Search of an ActiveDirectorySearcher on a background thread and keeps the returned
 * nodes in Result. Start needs Searcher to be set first, because it reads the searcher's Domain to
 * name the thread. SearchStart, SearchError and SearchComplete are raised on the worker thread, so
 * Windows Forms handlers must marshal to the UI thread. Stop aborts the worker and raises
 * SearchComplete itself on the caller's thread.
 */
namespace Ads {
    using System;
    using System.Threading;
    using System.DirectoryServices;
    using System.Windows.Forms;
    using System.ComponentModel;

    public class SearchRunner : System.ComponentModel.Component {
        //Threading
        private Thread thrSearchThreadHandle;
        //Search
        private ActiveDirectorySearcher adsSearcher;
        //Result
        private TreeNode[] tnaResult;

        #region Constructor
        public SearchRunner() {
        }
        #endregion
        #region Overrides
        protected override void Dispose(bool disposing) {
            this.tnaResult = null;
            // From the finalizer (disposing false) the searcher may already be finalized itself.
            if (disposing && this.adsSearcher != null) {
                this.adsSearcher.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Properties
        public ActiveDirectorySearcher Searcher {
            get {
                return this.adsSearcher;
            }
            set {
                this.adsSearcher = value;
            }
        }
        public System.Windows.Forms.TreeNode[] Result {
            get {
                return this.tnaResult;
            }
        }
        #endregion
        #region Thread Interface
        private void SearchThreadBody() {
            if (this.SearchStart != null) {
                this.SearchStart(this, new System.EventArgs());
            }

            // Reset first, so a search that throws leaves Result null instead of holding the
            // previous result.
            this.tnaResult = null;
            try {
                this.tnaResult = adsSearcher.Search();
            } catch (Exception x) {
                // An error raised while Stop aborts the thread is the cancel, not a failure.
                if (this.SearchError != null && (Thread.CurrentThread.ThreadState & ThreadState.AbortRequested) == 0) {
                    this.SearchError(this, x);
                }
            }
            finally {
                // Cleared before SearchComplete is raised, so handlers already see
                // IsStillSearching as false. Only this thread's own handle: after a Stop, a new
                // Start may already have set the next one.
                if (this.thrSearchThreadHandle == Thread.CurrentThread) {
                    this.thrSearchThreadHandle = null;
                }
            }

            // After an abort, the ThreadAbortException is rethrown when the catch ends, so this
            // point is not reached and Stop raises SearchComplete instead.
            if (this.SearchComplete != null) {
                this.SearchComplete(this, new System.EventArgs());
            }
        }

        public void Start() {
            // Each call makes a new thread and overwrites the handle without stopping a search
            // that is still running.
            this.thrSearchThreadHandle = new Thread(new ThreadStart(this.SearchThreadBody));
            this.thrSearchThreadHandle.IsBackground = true;
            // Throws a NullReferenceException if Searcher was never set.
            this.thrSearchThreadHandle.Name = this.adsSearcher.Domain + " Searcher";
            this.thrSearchThreadHandle.Start();
        }
        public bool IsStillSearching {
            get {
                if (this.thrSearchThreadHandle == null) {
                    return false;
                }
                // The handle is cleared in the worker's finally, so this falls to false before
                // SearchComplete is raised.
                return this.thrSearchThreadHandle.IsAlive;
            }
        }
        public void Stop() {
            try {
                if (this.thrSearchThreadHandle != null) {
                    // Any exception from Abort is swallowed, so the finally still clears the
                    // handle and raises SearchComplete.
                    this.thrSearchThreadHandle.Abort();
                }
            }
              catch {
            }
            finally {
                // Cleared at once, so IsStillSearching reads false even while the aborted thread
                // is still unwinding.
                this.thrSearchThreadHandle = null;

                if (this.SearchComplete != null) {
                    this.SearchComplete(this, new System.EventArgs());
                }
            }
        }
        #endregion
        
        #region Events
        /// <summary>
        /// Handlers are passed straight to the current searcher. Handlers added while Searcher is
        /// null are dropped, and they do not move over if Searcher is replaced later.
        /// </summary>
        public event ActiveDirectorySearcher.SearchInfoEventHandler SearchInformationUpdate {
            add {
                if (this.adsSearcher != null) {
                    this.adsSearcher.SearchInfo += value;
                }
            }
            remove {
                if (this.adsSearcher != null) {
                    this.adsSearcher.SearchInfo -= value;
                }
            }
        }
        public delegate void SearchErrorEventHandler(SearchRunner sender, Exception x);
        public event SearchErrorEventHandler SearchError;
        public event System.EventHandler SearchStart;
        public event System.EventHandler SearchComplete;
        #endregion
    }
    public enum ExecutionResult {
        OK = 0,
        RestartCancelledByUser = -1,
        Undefined = -255
    }
}
