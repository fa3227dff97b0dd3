/*
 * Returns a configured folder picker without showing it, so the caller shows it, reads
 * SelectedPath and disposes it.
 */
using System;

namespace VelvaNix.Helper
{
    public static class FileHelper
    {
        /// <summary>
        /// Create Folder Browser Dialog for getting path/Directory
        /// </summary>
        public static System.Windows.Forms.FolderBrowserDialog OpenFolderBrowserDialog(string path = null)
        {
            var fd = new System.Windows.Forms.FolderBrowserDialog()
            {
                RootFolder = Environment.SpecialFolder.MyComputer,
                SelectedPath = path ?? Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                ShowNewFolderButton = true
            };
            return fd;
        }
    }
}
