/*
 * View model for the main window. On creation it loads the default converter configuration from
 * JSON into AppStaticData, then exposes commands that import files into ViewLineList, export them
 * through a save dialog, clear the list, switch converters through the settings dialog and show
 * the version window. Every command reads the shared AppStaticData.ConvertConfig, so the menu
 * captions, the title and which commands are enabled all follow whichever configuration was set
 * last. After a successful import, the list is pushed into ListView with SetListView.
 */
namespace ZalneRel.CSVerter.ViewModels
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using ZalneRel.CSVerter.Models;
    using ZalneRel.CSVerter.Views;

    using Microsoft.Win32;

    using Newtonsoft.Json;

    class MainVM : ViewModelBase
    {
        public MainVM()
        {
            // Set whatever the load's outcome, so that rows imported after a converter is picked
            // in the settings dialog still show.
            this.ListView.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ViewLineList"));
            try
            {
                // The path is the executable's folder plus the configured relative path, read as
                // UTF-8; a missing file, a read error or a JSON error all land in the catch below.
                var jsondata = JsonConvert.DeserializeObject<ConvertConfig>(System.IO.File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + @"\" + AppStaticData.DefaultConverterPath, System.Text.Encoding.GetEncoding("utf-8")));
                AppStaticData.ConvertConfig = jsondata;
                AppStaticData.CurrentConverterPath = AppStaticData.DefaultConverterPath;
            }
            catch
            {
                MessageBox.Show("\"" + AppStaticData.DefaultConverterPath + "\"の読み込みに失敗しました。ファイルを確認してください。", "読み込みエラー", MessageBoxButton.OK, MessageBoxImage.Error);
                // With this fallback, Import and Export hold whatever a new ConvertConfig gives
                // them; while they are null, both commands stay disabled until a converter is
                // chosen in settings.
                AppStaticData.ConvertConfig = new ConvertConfig();
            }
        }

        public ViewLineList ViewLineList { get; set; } = new ViewLineList();

        /// <summary>
        /// These are computed from the shared configuration and raise no change events of their
        /// own; SettingCommand raises them after a switch.
        /// </summary>
        public string ImportMenueText => AppStaticData.ConvertConfig.ImportMenueText ?? "[import]";
        public string ExportMenueText => AppStaticData.ConvertConfig.ExportMenueText ?? "[export]";

        public Action<string,string> ShowErrorMessageBox { get; set; } = null;

        public System.Windows.Controls.ListView ListView { get; set; } = new System.Windows.Controls.ListView();

        public string Title => "CSVerter：" + AppStaticData.ConvertConfig.Name;

        private RelayCommand _importCommand;
        public RelayCommand ImportCommand
        {
            get
            {
                // Enabled only while the current configuration has an Import section.
                return this._importCommand.GetCommand(
                    () =>
                    {
                        var dialog = new OpenFileDialog()
                        { Filter = AppStaticData.ConvertConfig.Import.Filter, Multiselect = true };

                        if (dialog.ShowDialog() != true)
                        {
                            return;
                        }

                        // Import returns the name of a file that failed, or null when every file
                        // loaded; the list view is refreshed only on full success.
                        var errFileName = this.ViewLineList.Import(dialog.FileNames);
                        if (errFileName != null)
                        {
                            MessageBox.Show("\"" + errFileName + "\"の読み込みに失敗しました。ファイルを確認してください。", "読み込みエラー", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else
                        {
                            this.ViewLineList.SetListView(this.ListView);
                        }
                    },
                                        () => AppStaticData.ConvertConfig.Import != null);
            }
        }

        private RelayCommand _exportCommand;
        public RelayCommand ExPortCommand
        {
            get
            {
                // Enabled only while the current configuration has an Export section.
                return this._exportCommand.GetCommand(
                    () =>
                    {
                        var dialog = new SaveFileDialog() { Filter = AppStaticData.ConvertConfig.Export.Filter };

                        if (dialog.ShowDialog() != true)
                        {
                            return;
                        }

                        var ret = this.ViewLineList.Export(dialog.FileName);

                        // Compatibility_Notification means the export succeeded but the export
                        // settings name the import's header, a form the message calls deprecated;
                        // a result not listed here shows no message.
                        switch (ret)
                        {
                            case Results.Success:
                                MessageBox.Show("出力が完了しました。", "出力", MessageBoxButton.OK, MessageBoxImage.None);
                                break;

                            case Results.Failure:
                                MessageBox.Show("出力に失敗しました。", "出力", MessageBoxButton.OK, MessageBoxImage.Error);
                                break;

                            case Results.Compatibility_Notification:
                                MessageBox.Show("出力が完了しました。\n\nexportに、importのヘッダーが指定されています。\nこの仕様はver2.0.0から非推奨になりました。\n詳細は「readme.txt」をご覧ください。",
                                    "出力", MessageBoxButton.OK, MessageBoxImage.Information);
                                break;
                        }
                    },
                    () => AppStaticData.ConvertConfig.Export != null);
            }
        }

        private RelayCommand _clearCommand;
        public RelayCommand ClearCommand
        {
            get
            {
                return this._clearCommand.GetCommand(() =>
                {
                    if (MessageBox.Show("リストをクリアしますか？",
                        "確認",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        this.ViewLineList.Clear();
                    }
                });
            }
        }

        private RelayCommand _SettingCommand;
        public RelayCommand SettingCommand
        {
            get
            {
                return this._SettingCommand.GetCommand(() =>
                {
                    if (new SettingWin().ShowDialog() != true)
                    {
                        return;
                    }
                    // Rows imported under the previous converter are discarded, which matches the
                    // warning the settings dialog shows before OK.
                    this.ViewLineList.Clear();

                    // Needed because these properties read AppStaticData directly and would
                    // otherwise keep showing the old converter's captions and title.
                    this.OnPropertyChanged("ImportMenueText");
                    this.OnPropertyChanged("ExportMenueText");
                    this.OnPropertyChanged("Title");
                });
            }
        }

        private RelayCommand _ShowVersionCommand;
        public RelayCommand ShowVersionCommand
        {
            get => this._ShowVersionCommand.GetCommand(() =>
            {
                var win = new AboutThisWindow();
                // Opened modeless with Show, so the main window stays usable while it is open.
                win.Show();
            });
        }
    }
}
