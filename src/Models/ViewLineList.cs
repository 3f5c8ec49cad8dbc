/*
 * Loads delimited files into grid rows, edits them in a WPF ListView, and writes the chosen rows
 * back out, all driven by the current ConvertConfig. Import reads raw records, copies each field
 * into the display columns that use it as a source, applies each column's regex, then fills
 * columns the file cannot supply with their defaults. SetListView builds the GridView columns that
 * bind to rows by display index, and tracks the selection so that an edit to one selected row is
 * applied to all of them. Export rebuilds each output field from display values and reports
 * whether any older source-based lookup was needed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

using CsvHelper;
using CsvHelper.Configuration;

using static ZalneRel.CSVerter.Models.ConvertConfig;

namespace ZalneRel.CSVerter.Models {
    internal class ViewLineList : ObservableCollection<ViewLine>, INotifyPropertyChanged {
        //インポートとエクスポ－トに関するプロパティ
        public string FileNameWithoutExtension { get; private set; }

        /// <summary>
        /// Read through AppStaticData on every access, so a converter swapped in there takes effect
        /// on the next import or export.
        /// </summary>
        private ConvertConfig.ImportFormat importF {
            get { return AppStaticData.ConvertConfig.Import; }
        }
        private ConvertConfig.DisplayFormat displayFormat {
            get { return AppStaticData.ConvertConfig.Display; }
        }
        private ConvertConfig.ExportFormat exportF {
            get { return AppStaticData.ConvertConfig.Export; }
        }

        //ListViewに関連するプロパティ
        public List<string[]> ComboBokItems { get; } = new List<string[]>();
        /// <summary>
        /// True except while a change is being copied to the selected rows; cells and rows check it
        /// to avoid copying again.
        /// </summary>
        public bool IsChangedSelectedItemsStatus { get; private set; } = true;
        /// <summary>
        /// A snapshot taken on each selection change; it stays null until the user first selects
        /// rows.
        /// </summary>
        private List<ViewLine> SelectedItems;

        //以下インポートとエクスポートのメソッド群
        public bool Import(string path) {
            // Any exception while reading or mapping makes Import return false, and rows are added
            // only at the end, so a failed file adds no rows.
            try {
                CsvConfiguration configuration = new CsvConfiguration(System.Globalization.CultureInfo.InvariantCulture) {
                    Delimiter = importF.Delimiter,
                    Encoding = importF.EncodingType,
                    HasHeaderRecord = importF.HasHeaderRecord
                };

                List<List<string>> records = new List<List<string>>();
                string[] headers = null;
                //ここで普通にデータを読んでrecordに格納する。
                using (StreamReader sr = new StreamReader(path, importF.EncodingType))
                using (CsvReader reader = new CsvReader(sr, configuration)) {
                    while (reader.Read()) {
                        // Each record is read as a dynamic object viewed as a dictionary, and its
                        // values are taken in field order and converted with "as string".
                        IDictionary<string, object> data = reader.GetRecord<dynamic>() as IDictionary<string, object>;
                        List<string> record = new List<string>();
                        foreach (object value in data.Values) {
                            record.Add(value as string);
                        }
                        records.Add(record);
                        // With a header row the file's own names are used; otherwise the
                        // configured import column headers name the fields by position. If the
                        // file has no records, headers stays null and the following call throws,
                        // so Import returns false.
                        headers = configuration.HasHeaderRecord ? reader.HeaderRecord : importF.Headers;
                    }
                }

                //GetAdditionalDisplayData(headers)で、指定されたヘッダに無いインデックスと既定値を取得する
                var indexsAndDefaults = AppStaticData.ConvertConfig.GetAdditionalDisplayData(headers);


                List<ViewLine> viewLines = new List<ViewLine>(records.Count());

                foreach (List<string> record in records) {
                    // Each row gets a slot for every display column, including hidden ones, so
                    // slot numbers match display indexes.
                    ViewLine item = new ViewLine(this, displayFormat.Columns.Length);

                    #region 生データをソースデータに変更

                    int index = 0;
                    foreach (string value in record) {
                        // Field n is named by headers[n]. Its value is placed into every display
                        // column whose Source is that name; a record with more fields than headers
                        // throws.
                        string header = headers[index];
                        var container = displayFormat.SourceToIndexesMap;
                        if (container.ContainsKey(header)) {
                            foreach (var i in container[header]) {
                                item[i] = new ReactiveViewLineItem(value,i, item);
                            }
                        }
                        index++;
                    }
                    #endregion
                    #region 正規表現の評価
                    for (int i = 0; i < displayFormat.Columns.Length;i++) {
                        DisplayFormat.DiaplayColumns column = displayFormat.Columns[i];
                        if (!string.IsNullOrEmpty(column.Regex)) {
                            // Regex runs on the raw source value and replaces it. column.Index
                            // picks which match, so with Index 1 there must be at least two
                            // matches. The result gets a new cell, since the Value setter would
                            // copy it into the rows selected in the list.
                            MatchCollection matches = Regex.Matches(item[i].Value, column.Regex);
                            // With Index 0 and no match, the cell shows "<Regex IndexError>"
                            // instead of a value.
                            if(matches.Count < column.Index + 1) {
                                item[i] = new ReactiveViewLineItem("<Regex IndexError>", i, item);
                                continue;
                            }
                            Match match = matches[column.Index];
                            if (!string.IsNullOrEmpty(column.Group)) {
                                // A group name that did not take part in the match gives an empty
                                // string.
                                item[i] = new ReactiveViewLineItem(match.Groups[column.Group].Value, i, item);
                            }else {
                                item[i] = new ReactiveViewLineItem(match.Value, i, item);
                            }
                        }
                    }
                    #endregion
                    #region なかった列のセット。
                    // Columns whose source is not in the file, including those with no source, are
                    // filled with their Default after all other steps.
                    foreach (var container in indexsAndDefaults) {
                        item[container.Index] = new ReactiveViewLineItem(container.Default,container.Index,item);
                    }
                    #endregion

                    viewLines.Add(item);
                }
                #region コンボボックスの選択肢生成
                // The ComboBox binds by column index, so entry i holds display column i's choices
                // of the current converter, replacing those of the one before.
                ComboBokItems.Clear();
                foreach (DisplayFormat.DiaplayColumns diaplay in displayFormat.Columns) {
                    ComboBokItems.Add(diaplay.Choices);
                }
                #endregion
                // Rows are added only after every record has been mapped, so an exception partway
                // through leaves the list unchanged.
                foreach (ViewLine viewLine in viewLines) {
                    base.Add(viewLine);
                }

                // When several files are imported, this holds the name of the last file that
                // loaded successfully.
                FileNameWithoutExtension = Path.GetFileNameWithoutExtension(path);
                return true;
            }catch (Exception) {
                return false;
            }
        }
        /// <summary>
        /// Loads the files in order and stops at the first failure, returning its path; rows from
        /// files loaded before it stay in the list. Returns null when every file loads.
        /// </summary>
        public string Import(string[] pathes) {
            foreach (string path in pathes) {

                if (!Import(path)) {
                    return path;
                }
            }
            return null;
        }
        /// <summary>
        /// Builds every output record in memory before opening the file, so an unresolved source
        /// returns Failure without creating or overwriting the file. Any exception also gives
        /// Failure.
        /// </summary>
        public Results Export(string path) {
            bool isCompatibility = false;
            try {
                List<List<string>> Records = new List<List<string>>();
                // The header row is stored as the first record and is written field by field like
                // the data rows.
                if(exportF.HasHeaderRecord) {
                    List<string> headers = new List<string>();
                    foreach (ExportFormat.ExportColum exportColum in exportF.Colums) {
                        headers.Add(exportColum.Header);
                    }
                    Records.Add(headers);
                }
                foreach (ViewLine line in this) {
                    if (line.ShouldExport) {
                        List<string> record = new List<string>(exportF.Colums.Length);
                        foreach (ExportFormat.ExportColum exportColum in exportF.Colums) {
                            string result = "";
                            if (exportColum.Sources == null) {
                                record.Add("");
                                continue;
                            }
                            foreach (string source in exportColum.Sources) {
                                // Source names are first matched against display headers. For
                                // example, Sources ["A","B"] with values "x" and "y" give "xy".
                                if (displayFormat.HeaderToIndexesMap.TryGetValue(source, out int index)) {
                                    result += line[index].Value;
                                    continue;
                                }
                                // If no header matches, the name is treated as a display Source,
                                // and the first column fed by that source is used; the result is
                                // then flagged as needing a compatibility notice.
                                if (displayFormat.SourceToIndexesMap.TryGetValue(source, out List<int> indexes)) {
                                    result += line[indexes[0]].Value;
                                    isCompatibility = true;
                                    continue;
                                }
                                // A name that matches neither map stops the whole export.
                                return Results.Failure;

                            }
                            record.Add(result);
                        }
                        Records.Add(record);
                    }
                }



                CsvConfiguration configuration = new CsvConfiguration(System.Globalization.CultureInfo.InvariantCulture) {
                    Delimiter = exportF.Delimiter,
                    Encoding = exportF.EncodingType,
                    HasHeaderRecord = exportF.HasHeaderRecord
                };
                // Passing false to StreamWriter overwrites any existing file.
                using (StreamWriter sw = new StreamWriter(path, false, exportF.EncodingType))
                using (CsvWriter writer = new CsvWriter(sw, configuration)) {
                    foreach (List<string> record in Records) {
                        foreach (string colum in record) {
                            writer.WriteField(colum);
                        }
                        writer.NextRecord();
                    }
                }
                // The file was written, but at least one source was resolved by the older
                // source-based lookup.
                if (isCompatibility) {
                    return Results.Compatibility_Notification;
                }
                return Results.Success;
            }catch(Exception) {
                return Results.Failure;
            }
        }


        //以下、変更操作関連のメソッド

        public void ChangeSelectedItemsStatus(string value, int index) {
            // Turning the flag off stops each cell's Value setter from calling back in here. For
            // example, with three rows selected, an edit to column 2 sets column 2 in all three
            // rows once each instead of starting a new round from each one. The flag is turned
            // back on afterwards.
            if (SelectedItems == null) { return; }

            IsChangedSelectedItemsStatus = false;
            foreach (ViewLine item in SelectedItems) {
                item[index].Value = value;
            }
            IsChangedSelectedItemsStatus = true;
        }

        public void ChangeSelectedItemsChouldExport(bool value) {
            if (SelectedItems == null) { return; }

            // Same guard as above, applied to the ShouldExport checkboxes of the selected rows.
            IsChangedSelectedItemsStatus = false;
            foreach (ViewLine item in SelectedItems) {
                item.ShouldExport = value;
            }
            IsChangedSelectedItemsStatus = true;
        }

        //ListView構築メソッド。
        public void SetListView(ListView listView) {

            // Stores a fresh snapshot of the selection each time it changes, which the two methods
            // above use to copy edits.
            listView.SelectionChanged += (sender, e) => {
                SelectedItems = listView.SelectedItems.Cast<ViewLine>().ToList();
            }
            ;

            var grid = new GridView();
            #region ShouldExportのグリッド構築
            // The first grid column has no header and shows the ShouldExport checkbox.
            var col = new GridViewColumn();
            col.CellTemplate = GenerateShouldExportTemplate();
            grid.Columns.Add(col);
            #endregion

            //Shouldexport以外
            for (int i = 0; i < displayFormat.Columns.Length; i++) {
                // Hidden columns are skipped in the grid, but i is still the display index, so the
                // bindings "[i].Value" keep pointing at the right cell.
                var diaplayColum = displayFormat.Columns[i];
                //ウォームスワップ対応(v.1.2.0)：グリッドからオフにするを追加
                if (diaplayColum.IsHiden) { continue; }
                var tempCol = new GridViewColumn();

                tempCol.Header = diaplayColum.Header;
                //幅を変更
                if (diaplayColum.Width.HasValue)
                    tempCol.Width = diaplayColum.Width.Value;

                //以下はCellTemplateのセットのみである。
                if (diaplayColum.Choices != null) {
                    // Any column with Choices is shown as a ComboBox; IsEditable decides whether
                    // free text is allowed besides the listed choices.
                    tempCol.CellTemplate = GeneratComboBoxTemplate(i,diaplayColum.IsEditable);
                } else {
                    if (diaplayColum.IsEditable) {
                        tempCol.CellTemplate = GeneratEditableTextTemplate(i);
                    } else {
                        // A read-only column shows plain text through DisplayMemberBinding rather
                        // than a cell template.
                        tempCol.DisplayMemberBinding = new System.Windows.Data.Binding($"[{i}].Value");
                    }
                }
                grid.Columns.Add(tempCol);
            }
            listView.View = grid;
        }


        //ShouldExportのセル生成
        private DataTemplate GenerateShouldExportTemplate() {
            // CheckBox
            var factory01 = new FrameworkElementFactory(typeof(CheckBox));
            // Binds two-way to the row's ShouldExport, so unchecking a box also reaches the other
            // selected rows.
            factory01.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("ShouldExport"));

            var dt = new DataTemplate() { DataType = typeof(bool) };
            dt.VisualTree = factory01;

            return dt;

        }
        //ComboBoxのセルの生成
        private DataTemplate GeneratComboBoxTemplate(int Index, bool IsEditable) {
            var factory01 = new FrameworkElementFactory(typeof(ComboBox));
            // UpdateSourceTrigger.PropertyChanged pushes each change straight into the cell, and
            // from there to the other selected rows.
            factory01.SetBinding(ComboBox.TextProperty, new System.Windows.Data.Binding($"[{Index}].Value") { UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
            factory01.SetValue(ComboBox.IsEditableProperty, IsEditable);
            // The list of choices for column Index is reached through ViewLine.ComboBokItems,
            // which is filled during Import.
            factory01.SetBinding(ComboBox.ItemsSourceProperty, new System.Windows.Data.Binding($"ComboBokItems[{Index}]"));

            var dt = new DataTemplate() { DataType = typeof(string) };
            dt.VisualTree = factory01;

            return dt;

        }

        //編集可能なTextBoxのセルの生成
        private DataTemplate GeneratEditableTextTemplate(int Index) {
            var factory01 = new FrameworkElementFactory(typeof(TextBox));
            // Updates on every keystroke, so each typed character is copied to the selected rows
            // as it is entered.
            factory01.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding($"[{Index}].Value") { UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });


            var dt = new DataTemplate() { DataType = typeof(string) };
            dt.VisualTree = factory01;

            return dt;
        }
    }
}
