/*
 * Declares text lookup by numeric id, which the port check uses for its failure message, plus an
 * Initialize step.
 */
namespace DongleSupportTool.UI.Services
{
	public interface ITextService
	{
		string GetText(int id);
		void Initialize();
	}
}
