using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace Agilent.B1500.GuiModels.Applications
{
    /// <summary>
    /// File operations of the user's data: the event that carries a path, and the folders the file
    /// dialogs open in.
    /// </summary>
    public static class FileOp
    {
        public delegate void EventHandler(object sender, FileOp.EventArgs e);

        /// <summary>
        /// A path; Cancel reaches the CancelEventArgs it was built with, so a listener can keep a file
        /// dialog open.
        /// </summary>
        public class EventArgs : System.EventArgs
        {
            private readonly CancelEventArgs cancel;

            public EventArgs(string path) : this(path, new CancelEventArgs(false))
            {
            }

            public EventArgs(string path, CancelEventArgs cancel)
            {
                Path = path;
                this.cancel = cancel;
            }

            public string Path { get; set; }

            public bool Cancel
            {
                get { return cancel.Cancel; }
                set { cancel.Cancel = value; }
            }
        }

        /// <summary>
        /// The dialog opens next time in the folder of the file just chosen.
        /// </summary>
        public static void PreserveCurrentDirectory(FileDialog dialog)
        {
            string folder = System.IO.Path.GetDirectoryName(dialog.FileName);
            if (!string.IsNullOrEmpty(folder)) dialog.InitialDirectory = folder;
        }

        public static class Hints
        {
            /// <summary>
            /// The user's documents folder.
            /// </summary>
            public static class UserDataDirectory
            {
                public static string FullPath
                {
                    get { return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments); }
                }

                public static bool Available
                {
                    get { return FullPath.Length > 0 && Directory.Exists(FullPath); }
                }
            }
        }
    }
}
