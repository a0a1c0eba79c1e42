/*
 * Starts the WPF application. The constructor loads the log4net settings from the application
 * configuration and puts one file dialog service in a static field.
 */
using System.Windows;
using Talsanix.WPF.Controls.MVVM.Commands;
using Talsanix.WPF.Controls.Utils;
using DongleSupportTool.UI.Services;
using DongleSupportTool.UI.Services.Impl;

namespace DongleSupportTool.UI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static IFileDialogService SaveFileDialog;

        public App()
        {
            log4net.Config.XmlConfigurator.Configure();
            SaveFileDialog = new FileDialogService();
        }
    }
}
