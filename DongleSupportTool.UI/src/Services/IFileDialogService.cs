/*
 * Declares save-file, pick-file and pick-folder dialog operations, so callers need no concrete
 * dialog type; the Try methods return a bool and pass the path out.
 */
namespace DongleSupportTool.UI.Services
{
	public interface IFileDialogService
	{
		void SaveFileDialog(string fileToSave, string dialogTitle, string defaultFileExtension, string fileFilter);
		bool TryGetFile(string dialogTitle, string defaultFile, string defaultFileExtension, string fileFilter, out string file);
        bool TryGetFolder(string dialogTitle, out string dir);
	}
}
