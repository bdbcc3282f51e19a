/*
 * Shows a WPF open-file dialog set up from the caller's arguments and turns the chosen file into
 * an IFileInfo, or returns null when the user cancels.
 */
using DalriRen.Common.Interfaces.IFileInfo;
using Microsoft.Win32;

namespace DalriRen
{
    public class FileDialog : FileInfo, IFileDialog, IFileInfo
    {
        public IFileInfo Launch(string title, bool multiselect, string filter, string initialDirectory)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog { Title = title, Multiselect = multiselect, Filter = filter, InitialDirectory = initialDirectory };
            bool? result = openFileDialog.ShowDialog();
            // Null or false both mean the dialog was cancelled.
            if (result.GetValueOrDefault() == true)
            {
                // Only FileName is read, so with multiselect on just the first selected file comes
                // back.
                return GetFileInfo(openFileDialog.FileName);
            }
            return null;
        }
    }
}
