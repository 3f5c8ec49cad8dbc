/*
 * Version window that shows the running assembly's version and closes when its button is clicked.
 */
namespace ZalneRel.CSVerter.Views
{
    using System.Reflection;
    using System.Windows;

    using ViewModels;
    /// <summary>
    /// AboutThisWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AboutThisWindow : Window
    {
        public AboutThisWindow()
        {
            this.InitializeComponent();
            this.VersionText.Text = "ver " + Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
