using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using DongleSupportTool.UI.MVVM.Model;
using DongleSupportTool.UI.MVVM.ViewModels;
using DongleSupportTool.UI.Properties;
using DongleSupportTool.UI.Services;
using DongleSupportTool.UI.Services.Impl;
using Xunit;

// The tests set the stand-ins' environment variables, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DongleSupportTool.Tests
{
    /// <summary>
    /// Stands in for the window's dispatcher: the work items' completions are posted here and run
    /// on the test thread, one by one.
    /// </summary>
    internal class PumpContext : SynchronizationContext, IDisposable
    {
        private readonly BlockingCollection<Action> _posted = new BlockingCollection<Action>();
        private readonly SynchronizationContext _previous = Current;

        public PumpContext()
        {
            SetSynchronizationContext(this);
        }

        public static T Execute<T>(T workItem) where T : SupportWorkItem
        {
            using (var context = new PumpContext())
            {
                workItem.Execute();
                context.RunCompletions(1);
            }
            return workItem;
        }

        public override void Post(SendOrPostCallback callback, object state)
        {
            _posted.Add(() => callback(state));
        }

        public void RunCompletions(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Action completion;
                Assert.True(_posted.TryTake(out completion, 60000), "A work item did not complete");
                completion();
            }
        }

        public void Dispose()
        {
            SetSynchronizationContext(_previous);
        }
    }

    /// <summary>
    /// A file dialog whose user always picks the given file.
    /// </summary>
    internal class AnsweringFileDialog : IFileDialogService
    {
        private readonly string _answer;

        public AnsweringFileDialog(string answer)
        {
            _answer = answer;
        }

        public bool TryGetFile(string dialogTitle, string defaultFile, string defaultFileExtension, string fileFilter, out string file)
        {
            file = _answer;
            return true;
        }

        public void SaveFileDialog(string fileToSave, string dialogTitle, string defaultFileExtension, string fileFilter)
        {
            throw new NotSupportedException();
        }

        public bool TryGetFolder(string dialogTitle, out string dir)
        {
            throw new NotSupportedException();
        }
    }

    internal class RecordingMessageService : IMessageService
    {
        public string Shown { get; private set; }

        public void DisplayMessage(string title, string message)
        {
            Shown = title + ": " + message;
        }
    }

    internal static class TestSupport
    {
        public static ITextService Texts()
        {
            var texts = new XmlTextService(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Texts.xml"));
            texts.Initialize();
            return texts;
        }

        public static string NewTempDirectory()
        {
            var directory = Path.Combine(Path.GetTempPath(), "DongleSupportTool.Tests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(directory);
            return directory;
        }

        /// <summary>
        /// Builds the main view model as the window does, started from the output folder that
        /// holds Texts.xml; the Windows Firewall check is left out, since COM does not exist here.
        /// </summary>
        public static MainViewModel NewMainViewModel()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Settings.Default["IsCheckWindowsFirewallAvailable"] = false;
            return new MainViewModel();
        }
    }
}
