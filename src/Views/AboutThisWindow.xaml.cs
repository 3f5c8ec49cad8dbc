namespace ZalneRel.CSVerter.Views
{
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
        }

        /// <summary>
        /// Closes only this window; it is opened modeless, so the main window stays usable
        /// meanwhile.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
