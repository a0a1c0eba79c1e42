/*
 * Wraps the Windows Forms save and folder dialogs. SaveFileDialog copies a given file to the
 * chosen path and overwrites any file already there. TryGetFile and TryGetFolder only return the
 * chosen path; if the dialog is not confirmed with OK, they return false and an empty string.
 */
using System;
using System.Windows.Forms;

namespace DongleSupportTool.UI.Services.Impl
{
    public class FileDialogService : IFileDialogService
	{
		public void SaveFileDialog(string fileToSave, string dialogTitle, string defaultFileExtension, string fileFilter)
		{
	        var dialog = new SaveFileDialog();
	        dialog.Title = dialogTitle;
	        dialog.DefaultExt = defaultFileExtension;
	        dialog.Filter = fileFilter;
	        DialogResult result = dialog.ShowDialog();

	        if (result == DialogResult.OK)
	        {
		        System.IO.File.Copy(fileToSave, dialog.FileName, true);
	        }
		}

	    [STAThread]
	    public bool TryGetFile(string dialogTitle, string defaultFile, string defaultFileExtension, string fileFilter, out string file)
	    {
			file = "";
		    var dialog = new SaveFileDialog();
		    dialog.Title = dialogTitle;
		    // Preselects the suggested file name. DefaultExt is added when the user types a name
		    // without an extension.
		    dialog.FileName = defaultFile;
		    dialog.DefaultExt = defaultFileExtension;
		    dialog.Filter = fileFilter;
		    DialogResult result = dialog.ShowDialog();

			if (result == DialogResult.OK)
			{
				file = dialog.FileName;
				return true;
			}
			else
				return false;
	    }

	    public bool TryGetFolder(string dialogTitle, out string dir)
	    {
			dir = "";
			var dialog = new FolderBrowserDialog();
			dialog.Description = dialogTitle;
		    DialogResult result = dialog.ShowDialog();
			
			if (result == DialogResult.OK)
			{
				dir = dialog.SelectedPath;
				return true;
			}
			else
				return false;
	    }
    }
}
