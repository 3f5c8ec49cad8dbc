namespace ZalneRel.CSVerter.Views
{
    using System.Windows;

    /// <summary>
    /// コンバーター設定ダイアログ
    /// </summary>
    public partial class SettingWin : Window
    {
        public SettingWin()
        {
            this.InitializeComponent();

            // Opened with ShowDialog, so the view model closes it through DialogResult.
            this.vm.CloseWin = result =>
            {
                this.DialogResult = result;
                this.Close();
            };
            this.vm.InitializeVM();
        }

        private ViewModels.SettingVM vm => this.DataContext as ViewModels.SettingVM;
    }
}
