/*
 * View model for the settings dialog. InitializeVM lists every JSON converter under the converter
 * folder, and OK writes the chosen default and current converters back to AppStaticData.
 * ConfigList and ConfigPathList are filled in the same order, so an index selected in the view
 * points at the matching relative path.
 */
namespace ZalneRel.CSVerter.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Windows;

    using ZalneRel.CSVerter.Models;

    using Newtonsoft.Json;

    class SettingVM : ViewModelBase
    {
        /// <summary>
        /// Expects one call per instance, since each call appends to both lists; a file that cannot
        /// be read or parsed throws out of this method.
        /// </summary>
        public void InitializeVM()
        {
            this.DefaultConverterPath = AppStaticData.DefaultConverterPath;

            var baseDir = AppDomain.CurrentDomain.BaseDirectory;

            var baseUri = new Uri(baseDir);

            var json_list = Directory.GetFiles(baseDir + @"converter", "*.json", SearchOption.AllDirectories);
            foreach (var path in json_list)
            {
                var jsondata = JsonConvert.DeserializeObject<ConvertConfig>(File.ReadAllText(path, System.Text.Encoding.GetEncoding("utf-8")));
                this.ConfigList.Add(jsondata);
                // Stored relative to the program folder with backslashes, e.g.
                // C:\app\converter\a.json becomes converter\a.json, the same form used for
                // AppStaticData's paths.
                this.ConfigPathList.Add(baseUri.MakeRelativeUri(new Uri(path)).ToString().Replace("/", @"\"));

                // This is an exact string comparison, so a stored path that differs in case or
                // separators selects nothing.
                if (path == (baseDir + AppStaticData.DefaultConverterPath))
                {
                    this.SelectedDefaultConfig = jsondata;
                }
                if (path == (baseDir + AppStaticData.CurrentConverterPath))
                {
                    this.SelectedCurrentConfig = jsondata;
                }
            }
            // The selection properties are plain auto-properties, so the view learns of the values
            // set in the loop only through these events.
            this.OnPropertyChanged("SelectedCurrentConfig");
            this.OnPropertyChanged("SelectedDefaultConfig");
        }

        private string _DefaultConverterPath;

        public string DefaultConverterPath
        {
            get => this._DefaultConverterPath;
            set
            {
                this._DefaultConverterPath = value;
                this.OnPropertyChanged();
            }
        }

        public ObservableCollection<ConvertConfig> ConfigList { get; set; } = new ObservableCollection<ConvertConfig>();

        private List<string> ConfigPathList { get; set; } = new List<string>();

        public ConvertConfig SelectedCurrentConfig { get; set; }

        public ConvertConfig SelectedDefaultConfig { get; set; }

        public int SelectedCurrentConfigIndex { get; set; }

        public int SelectedDefaultConfigIndex { get; set; }

        private RelayCommand _OKCommand;
        public RelayCommand OKCommand
        {
            get
            {
                return this._OKCommand.GetCommand(
                    ()=>
                    {
                        if (MessageBox.Show("既に読み込んでいるデータは削除されます",
                            "確認",
                            MessageBoxButton.OKCancel,
                            MessageBoxImage.Warning) != MessageBoxResult.OK)
                        {
                            return;
                        }
                        // The indexes must match the order of ConfigList; the can-execute check
                        // keeps -1, meaning no selection, from reaching the list.
                        AppStaticData.DefaultConverterPath = this.ConfigPathList[this.SelectedDefaultConfigIndex];
                        AppStaticData.CurrentConverterPath = this.ConfigPathList[this.SelectedCurrentConfigIndex];
                        // Replaces the live configuration at once; MainVM then clears its list and
                        // refreshes its captions once the dialog returns true.
                        AppStaticData.ConvertConfig = this.SelectedCurrentConfig;
                        this.CloseWin(true);
                    },
                    () => (this.SelectedDefaultConfigIndex != -1 && this.SelectedCurrentConfigIndex != -1) );
            }
        }

        private RelayCommand _CancelCommand;
        public RelayCommand CancelCommand
        {
            get
            {
                return this._CancelCommand.GetCommand(
                    () =>
                    {
                        this.CloseWin(false);
                    });
            }
        }

    }
}
