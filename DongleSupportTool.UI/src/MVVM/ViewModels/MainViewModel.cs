/*
 * Builds the main window's list of support checks and runs them together. The constructor loads
 * the shared texts and creates one message service and one file dialog service. It then adds a
 * WorkItemViewModel for each check whose Settings flag is on, and the list keeps the order in
 * which they are added. ExecuteAllCommand starts every item that is not busy.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Talsanix.WPF.Controls.MVVM;
using Talsanix.WPF.Controls.MVVM.Commands;
using DongleSupportTool.UI.MVVM.Model;
using DongleSupportTool.UI.MVVM.ViewModels;
using DongleSupportTool.UI.Properties;
using DongleSupportTool.UI.Services;
using DongleSupportTool.UI.Services.Impl;

namespace DongleSupportTool.UI.MVVM.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
		// private fields
		private DelegateCommand _executeAllCommand;

		// ctor
	    public MainViewModel()
	    {
		    // Texts.xml is resolved against the executable's folder, so the tool reads the same file
		    // whichever directory it is started from.
		    var filePath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Texts.xml");
			ITextService textService = new XmlTextService(filePath);
		    // Must run before the work items are built, because several of their constructors call
		    // GetText, which throws for any id while the dictionary is still empty.
		    textService.Initialize();

		    IMessageService messageService = new MessageBoxMessageService();

		    // One instance is shared by the RAC item and the log item.
		    IFileDialogService saveFileDialogService = new FileDialogService();

			// creating workitems
			this.WorkItems = new ObservableCollection<WorkItemViewModel>();

		    if (Settings.Default.IsCheckDongleInfoAvailable)
				this.WorkItems.Add(new WorkItemViewModel(new GetDongleInfoWorkItem(textService), messageService));

		    if (Settings.Default.IsCheckCodeMeterStatusAvailable)
				this.WorkItems.Add(new WorkItemViewModel(new CheckCodemeterRuntimeStatusWorkItem(textService), messageService));

		    if (Settings.Default.IsCheckInternetAvailable)
				this.WorkItems.Add(new WorkItemViewModel(new BrowseToInternetWorkItem(textService), messageService));

		    // The 443 check uses the constructor without a host, while the 22350 check targets
		    // 127.0.0.1.
		    if (Settings.Default.IsCheckTcpPort443Available)
				this.WorkItems.Add(new WorkItemViewModel(new CheckTcpPortStatusWorkItem(443, textService), messageService));

			if (Settings.Default.IsCheckTcpPort22350Available)
				this.WorkItems.Add(new WorkItemViewModel(new CheckTcpPortStatusWorkItem(22350, "127.0.0.1", textService), messageService));

		    if (Settings.Default.IsFetchRacAvailable)
				this.WorkItems.Add(new WorkItemViewModel(new FetchRacFileWorkItem(textService, saveFileDialogService), messageService));

			if (Settings.Default.IsRetreiveLogsAvailable)
				this.WorkItems.Add(new WorkItemViewModel(new RetreiveLogsWorkItem(textService, saveFileDialogService), messageService));

			if (Settings.Default.IsCheckWindowsFirewallAvailable)
				this.WorkItems.Add(new WorkItemViewModel(new CheckWindowsFirewallStatus(textService), messageService));

			if (Settings.Default.IsRetreiveExternalFirewallsAvailable)
				this.WorkItems.Add(new WorkItemViewModel(new RetreiveExternalFirewalls(textService), messageService));
	    }

	    public ObservableCollection<WorkItemViewModel> WorkItems { get; private set; }

	    public ICommand ExecuteAllCommand
	    {
		    get
		    {
			    if (this._executeAllCommand == null)
			    {
				    // Created lazily; disabled while any item is busy.
				    this._executeAllCommand = new DelegateCommand(this.ExecuteAll_Executed, this.ExecuteAll_CanExecute);
				}
			    return this._executeAllCommand;
		    }
	    }

	    private void ExecuteAll_Executed()
	    {
			// Execute is called on each non-busy item in list order. A busy item is skipped, not
			// restarted.
			foreach (var work in this.WorkItems)
			{
				if(work.WorkItem.Status != Model.WorkItemStatus.IsBusy)
					work.WorkItem.Execute();
			}
	    }

	    private bool ExecuteAll_CanExecute()
	    {
			// Also true for an empty list, so the command stays enabled when no checks are
			// configured.
			return this.WorkItems.All(w => w.WorkItem.Status != Model.WorkItemStatus.IsBusy);
	    }
    }
}
