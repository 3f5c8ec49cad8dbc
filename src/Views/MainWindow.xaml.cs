/*
 * Code-behind for the main window: it routes command-line paths and dropped files into the view
 * model's list, and its static constructor keeps drop-down menus left-aligned. Every instance
 * handler goes through vm, which is the DataContext cast to MainVM, and needs that DataContext set
 * by the time InitializeComponent returns.
 */
namespace ZalneRel.CSVerter.Views
{
    using System.Reflection;
    using System.Windows;

    using ZalneRel.CSVerter.Models;
    using ZalneRel.CSVerter.ViewModels;

    using Microsoft.Win32;

    /// <summary>
    /// メインウィンドウ
    /// </summary>
    public partial class MainWindow
    {
        // ReSharper disable once InconsistentNaming
        private static readonly FieldInfo _menuDropAlignmentField;

        public MainWindow()
        {
            this.InitializeComponent();

            // Lets the view model close this window and pass a dialog result.
            this.vm.CloseWin = result =>
            {
                this.DialogResult = result;
                this.Close();
            };

            // Null when the app started without arguments; otherwise each argument is treated as a
            // file path to import.
            if (App.CommandLineArgs != null)
            {
                var errFileName = this.vm.ViewLineList.Import(App.CommandLineArgs);
                if (errFileName != null)
                {
                    MessageBox.Show(this, "\"" + errFileName + "\"の読み込みに失敗しました。ファイルを確認してください。", "読み込みエラー", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    this.vm.ViewLineList.SetListView(this.vm.ListView);
                }
            }
        }

        private void Window_Drop(object sender, DragEventArgs e)
        {
            // Null unless the drop carries file paths, so other dragged data is ignored.
            var ret = e.Data.GetData(DataFormats.FileDrop) as string[];

            if (ret != null)
            {
                var errFileName = this.vm.ViewLineList.Import(ret);
                if (errFileName != null)
                {
                    MessageBox.Show(this, "\"" + errFileName + "\"の読み込みに失敗しました。ファイルを確認してください。", "読み込みエラー", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    this.vm.ViewLineList.SetListView(this.vm.ListView);
                }
            }
        }

        private void Window_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Shows the copy cursor only for file drops; setting Handled stops further handling of
            // the event.
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }

            e.Handled = true;
        }

        private ViewModels.MainVM vm => this.DataContext as ViewModels.MainVM;

        static MainWindow()
        {
            // This is the private field behind SystemParameters.MenuDropAlignment; if reflection
            // does not find it, the value stays null and nothing is changed.
            _menuDropAlignmentField = typeof(SystemParameters).GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);
            EnsureStandardPopupAlignment();

            // Reapplied after each system parameter change, so a refreshed right-aligned value is
            // overwritten again.
            SystemParameters.StaticPropertyChanged += (s, e) =>
            {
                EnsureStandardPopupAlignment();
            };
        }

        private static void EnsureStandardPopupAlignment()
        {
            // True means menus drop right-aligned; writing false to the field makes them open
            // left-aligned.
            if (SystemParameters.MenuDropAlignment && _menuDropAlignmentField != null)
            {
                _menuDropAlignmentField.SetValue(null, false);
            }
        }
    }
}
