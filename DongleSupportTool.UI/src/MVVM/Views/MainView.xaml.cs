using System.Windows;

namespace DongleSupportTool.UI.MVVM.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        /// <summary>
        /// Window shell; its content comes from the XAML.
        /// </summary>
        public MainView()
        {
            InitializeComponent();
        }
    }
}
