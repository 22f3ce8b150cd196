/*
 * Holds the application name, the message boxes used for the about, fatal-error and failed-action
 * reports, and the entry point. Main runs the main form in a loop. When a run throws, the user is
 * asked whether to restart: OK starts a new form and Cancel ends with an exit code.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace Ads
{
    /// <summary>
    /// Summary description for AdsMain.
    /// </summary>
    public class AdsMain
    {
        #region Application information
        public static string Name { get { return "Active Directory Searcher®"; } }
        #endregion Application information

        #region Messages helper
        public static void ShowAboutInfo()
        {
            MessageBox.Show(Name + "." + Environment.NewLine
                + "Searchs Active Directory of specified domain." + Environment.NewLine
                + "Written by Alex Example, June, 2005.", "About " + Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        /// <summary>
        /// Joins the message of the exception and of each inner exception, one per line, outermost
        /// first; a null exception gives just the header and the question. Cancel is the default
        /// button, so pressing Enter ends the application instead of restarting it.
        /// </summary>
        public static DialogResult ShowFatalError(Exception x)
        {
            string message = Name + " have fatal error:" + Environment.NewLine;
            while (x != null)
            {
                message += x.Message + Environment.NewLine;
                x = x.InnerException;
            }
            message += "Do you wish to restart application?";

            return MessageBox.Show(message, Name + " Fatal Error",
                MessageBoxButtons.OKCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button2);
        }
        /// <summary>
        /// Walks the inner exceptions as ShowFatalError does, but names the failed action first,
        /// offers only OK and returns nothing.
        /// </summary>
        public static void ShowException(string message, Exception x)
        {
            string strDone = Name + " have critical error." + Environment.NewLine
                + "Action failed: " + message + Environment.NewLine
                + "Reason:";
            while (x != null)
            {
                strDone += Environment.NewLine + x.Message;
                x = x.InnerException;
            }

            MessageBox.Show(strDone, Name + " Critical Error",
                MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
        }
        #endregion Messages helper

        #region Main class method
        /// <summary>
        /// Windows Forms needs a single-threaded apartment. Each pass builds a new MainForm, so a
        /// restart begins with designer settings and no results; a normal close returns the OK
        /// code.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            while (true)
            {
                try
                {
                    Application.Run(new MainForm());
                    return (int)ExecutionResult.OK;
                }
                catch (Exception x)
                {
                    if (ShowFatalError(x) == DialogResult.Cancel)
                        return (int)ExecutionResult.RestartCancelledByUser;
                }
            }
        }
        #endregion Main class method
    }
}
