using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SELTARIX.Components.Classes
{
    /// <summary>
    /// Folder browser with the options of the shell's extended dialog. It shows WinForms'
    /// FolderBrowserDialog (which is sealed, hence the wrapper); the options the plain dialog lacks
    /// are kept but have no effect.
    /// </summary>
    public class FolderBrowserDialogEx : Component
    {
        private FolderBrowserDialog dialog = new FolderBrowserDialog();

        public string Description { get { return dialog.Description; } set { dialog.Description = value; } }
        public Environment.SpecialFolder RootFolder { get { return dialog.RootFolder; } set { dialog.RootFolder = value; } }
        public string SelectedPath { get { return dialog.SelectedPath; } set { dialog.SelectedPath = value; } }
        public bool ShowNewFolderButton { get { return dialog.ShowNewFolderButton; } set { dialog.ShowNewFolderButton = value; } }

        public bool ShowEditBox { get; set; }
        public bool ShowFullPathInEditBox { get; set; }
        public bool ShowBothFilesAndFolders { get; set; }
        public bool NewStyle { get; set; }
        public bool DontIncludeNetworkFoldersBelowDomainLevel { get; set; }

        public DialogResult ShowDialog(IWin32Window owner = null)
        {
            return dialog.ShowDialog(owner);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                dialog.Dispose();
            base.Dispose(disposing);
        }
    }
}
