using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using DongleSupportTool.UI.MVVM.Model;
using DongleSupportTool.UI.MVVM.ViewModels;
using Xunit;

namespace DongleSupportTool.Tests
{
    /// <summary>
    /// The main window's view models: start, Execute all and a row's commands.
    /// </summary>
    public class MainViewModelTests
    {
        [Fact]
        public void StartListsTheFlaggedItemsInOrder()
        {
            var viewModel = TestSupport.NewMainViewModel();

            Assert.Equal(new[]
                {
                    "Check Dongle Information", "Check CodeMeter Status", "Check Internet", "Check TCP Port 443",
                    "Check TCP Port 22350", "Retreive RAC file (Dongle license update request file)",
                    "Retreive log files", "List External Firewalls"
                },
                viewModel.WorkItems.Select(w => w.WorkItem.WorkTitle));
            // The fourth item, Check TCP Port 443, takes its FailedMessage from text 6.
            Assert.Equal(TestSupport.Texts().GetText(6), viewModel.WorkItems[3].WorkItem.FailedMessage);
            // Id 1 is absent from Texts.xml, and GetText throws instead of returning a default.
            Assert.Throws<KeyNotFoundException>(() => TestSupport.Texts().GetText(1));
        }

        [Fact]
        public void ExecuteAllLeavesABusyItemAlone()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", TestSupport.NewTempDirectory());
            var previousProxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", 9);
            var viewModel = TestSupport.NewMainViewModel();
            try
            {
                // As the current SynchronizationContext, it is captured by the BackgroundWorkers,
                // which post their completions here to run on the test thread.
                using (var context = new PumpContext())
                {
                    var busy = viewModel.WorkItems[0];
                    // Execute sets IsBusy before starting the worker, so the command is disabled
                    // at once.
                    busy.ExecuteCommand.Execute(null);
                    Assert.False(busy.ExecuteCommand.CanExecute(null));
                    Assert.False(viewModel.ExecuteAllCommand.CanExecute(null));
                    var busyChanges = 0;
                    // Counting starts after the item is busy: Execute all must skip it and raise
                    // no PropertyChanged on it.
                    busy.WorkItem.PropertyChanged += (sender, e) => busyChanges++;

                    viewModel.ExecuteAllCommand.Execute(null);
                    Assert.Equal(0, busyChanges);
                    Assert.All(viewModel.WorkItems, w => Assert.Equal(WorkItemStatus.IsBusy, w.WorkItem.Status));

                    // One completion per item: item 0's earlier run plus one for each of the other
                    // Count - 1 items started by Execute all.
                    context.RunCompletions(viewModel.WorkItems.Count);
                }
            }
            finally
            {
                // Restores the process-wide default proxy so that later tests are unaffected.
                WebRequest.DefaultWebProxy = previousProxy;
            }
            Assert.DoesNotContain(viewModel.WorkItems, w => w.WorkItem.Status == WorkItemStatus.IsBusy);
            Assert.True(viewModel.ExecuteAllCommand.CanExecute(null));
        }

        [Fact]
        public void AFailedItemShowsItsFailedMessage()
        {
            Environment.SetEnvironmentVariable("CODEMETER_BOXES", "");
            var messages = new RecordingMessageService();
            var row = new WorkItemViewModel(new GetDongleInfoWorkItem(TestSupport.Texts()), messages);
            Assert.False(row.ShowFailedMessageCommand.CanExecute(null));

            PumpContext.Execute(row.WorkItem);
            // FinishCommand needs Succeeded, so it stays disabled after a failure.
            Assert.False(row.FinishCommand.CanExecute(null));
            row.ShowFailedMessageCommand.Execute(null);

            // RecordingMessageService joins title and message with ": ", and this item's
            // FailedMessage is text 10.
            Assert.Equal("Check Dongle Information: " + TestSupport.Texts().GetText(10), messages.Shown);
        }
    }
}
