/*
 * Maps a converter definition read from JSON into three parts: Import says how to read the source
 * file and names its fields, Display lists the grid columns and which source field each shows, and
 * Export lists which display values are joined into each output field. Display builds its lookup
 * maps on first use and caches them, so Columns must be loaded before the maps are read.
 * GetAdditionalDisplayData links Import and Display by finding the display columns that the file
 * being read cannot fill. The Obsolete properties accept older JSON keys and translate them into
 * the current settings.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Newtonsoft.Json;

namespace ZalneRel.CSVerter.Models {

    [JsonObject]
    internal class ConvertConfig {
        [JsonProperty("name")]
        public string Name { get; set; }



        [JsonProperty("importMenueText")]
        public string ImportMenueText { get; set; }

        [JsonProperty("exportMenueText")]
        public string ExportMenueText { get; set; }

        [JsonProperty("import")]
        public ImportFormat Import { get; set; }
        [JsonProperty("display")]
        public DisplayFormat Display { get; set; }
        [JsonProperty("export")]
        public ExportFormat Export { get; set; }

        /// <summary>
        /// Settings for reading the source file, passed into the CsvHelper configuration by
        /// ViewLineList.Import.
        /// </summary>
        [JsonObject]
        internal class ImportFormat {
            #region DeprecatedCode
            [JsonProperty("textDataType")]
            [Obsolete("互換性のために残されています。")]
            public string TextDataTypeString {
                // Maps "csv" to 0 and "tsv" to 1; any other string becomes -1, which leaves
                // Delimiter unchanged and reads back as null.
                get { return TextDataType == 0 ? "csv" : TextDataType == 1 ? "tsv" : null; }
                set { TextDataType = value == "csv" ? 0 : value == "tsv" ? 1 : -1; }
            }
            private int _textDataType;
            /// <summary>
            /// Setting 0 or 1 also writes Delimiter, so whichever of the old textDataType key and
            /// the newer delimiter key is set later decides the delimiter.
            /// </summary>
            private int TextDataType {
                get => _textDataType;
                set {
                    _textDataType = value;
                    switch (value) {
                        case 0:
                            Delimiter = ",";
                            break;
                        case 1:
                            Delimiter = "\t";
                            break;
                    }
                }
            }

            /// <summary>
            /// The old headerExist key is an alias that reads and writes HasHeaderRecord.
            /// </summary>
            [JsonProperty("headerExist")]
            [Obsolete("互換性のために残されています。")]
            public bool HeaderExist {
                get => HasHeaderRecord;
                set => HasHeaderRecord = value;
            }

            [JsonProperty("LFC")]
            [Obsolete("互換性のために残されています。")]
            public string LFC { get; set; } = "\r";

            #endregion DeprecatedCode

            /// <summary>
            /// Passed as-is to CsvHelper as the field separator, for example "," or "\t".
            /// </summary>
            [JsonProperty("delimiter")]
            public string Delimiter { get; set; }

            [JsonProperty("filter")]
            public string Filter { get; set; }

            [JsonProperty("encoding")]
            public string Encoding { get; set; }

            /// <summary>
            /// When false, ViewLineList.Import names the fields from Headers instead of from the
            /// file's first line.
            /// </summary>
            [JsonProperty("hasHeaderRecord")]
            public bool HasHeaderRecord { get; set; }

            [JsonProperty("columns")]
            public ImportColumn[] Columns { get; set; }
            private string[] _headers;
            /// <summary>
            /// Built from Columns on first read and cached, so later changes to Columns are not
            /// reflected; a null Columns throws here.
            /// </summary>
            public string[] Headers {
                get {
                    if (_headers is null) return _headers = GetHeaders();
                    return _headers;
                }
            }
            private string[] GetHeaders() {
                var headers = new string[Columns.Length];
                for (int i = 0; i < Columns.Length; i++) {
                    headers[i] = Columns[i].Header;
                }
                return headers;
            }
            /// <summary>
            /// Any failure to resolve the Encoding name, including a null name, falls back to
            /// UTF-8.
            /// </summary>
            public System.Text.Encoding EncodingType {
                get {
                    try {
                        return System.Text.Encoding.GetEncoding(Encoding);
                    } catch (Exception) {
                        return System.Text.Encoding.GetEncoding("UTF-8");
                    }
                }
            }

            /// <summary>
            /// Maps each header to its field position, for example ["Id","Name"] gives Id→0 and
            /// Name→1. Dictionary.Add throws on a duplicate or null header.
            /// </summary>
            public Dictionary<string, int> GetImportHeaderMap(string[] headers) {
                var result = new Dictionary<string, int>();
                for (int i = 0; i < headers.Length; i++) {
                    result.Add(headers[i], i);
                }
                return result;
            }
            [JsonObject]
            internal class ImportColumn {
                [JsonProperty("header")]
                public string Header { get; set; }
            }

        }

        /// <summary>
        /// Defines the grid columns; a column's position in Columns is the index used for cells,
        /// bindings and defaults everywhere else.
        /// </summary>
        [JsonObject]
        internal class DisplayFormat {
            [JsonProperty("columns")]
            public DiaplayColumns[] Columns { get; set; }
            private Dictionary<string, List<int>> _sourceToIndexesMap;
            public Dictionary<string, int> _headerToIndexesMap;
            /// <summary>
            /// Groups display-column indexes by Source, treating a null Source as "". For example,
            /// sources A, B, A give A→[0,2] and B→[1], so one source field can feed several
            /// columns. The result is cached after the first read.
            /// </summary>
            public Dictionary<string, List<int>> SourceToIndexesMap {
                get {
                    if (!(_sourceToIndexesMap is null)) return _sourceToIndexesMap;
                    var result = new Dictionary<string, List<int>>();
                    for (int i = 0; i < Columns.Length;i++) {
                        var col = Columns[i];
                        string source = col.Source ?? "";
                        if (!result.ContainsKey(source)) {
                            result.Add(source, new List<int>());
                        }
                        result[source].Add(i);
                    }
                    _sourceToIndexesMap = result;
                    return result;
                }
            }
            /// <summary>
            /// Maps each column Header to its index and is cached after the first read.
            /// Dictionary.Add throws if two columns share a header or a header is null.
            /// </summary>
            public Dictionary<string, int> HeaderToIndexesMap {
                get {
                    if (!(_headerToIndexesMap is null)) return _headerToIndexesMap;
                    var result = new Dictionary<string, int>();
                    for (int i =0; i < Columns.Length;i++) {
                        var col = Columns[i];
                        string header = col.Header;
                        result.Add(header, i);
                    }
                    _headerToIndexesMap = result;
                    return result;
                }
            }

            [JsonObject]
            internal class DiaplayColumns {
                [JsonProperty("header")]
                public string Header { get; set; }

                [JsonProperty("source")]
                public string Source { get; set; }

                [JsonProperty("isEditable")]
                public bool IsEditable { get; set; }

                [JsonProperty("isHiden")]
                public bool IsHiden { get; set; }

                [JsonProperty("default")]
                public string Default { get; set; }

                [JsonProperty("choices")]
                public string[] Choices { get; set; }

                [JsonProperty("regex")]
                public string Regex { get; set; }

                /// <summary>
                /// Zero-based position of the regex match to use: 0 takes the first match.
                /// </summary>
                [JsonProperty("regex_index")]
                public int Index { get; set; }

                /// <summary>
                /// Named group to take from the chosen match; when empty, the whole match is used.
                /// </summary>
                [JsonProperty("regex_group")]
                public string Group { get; set; }

                /// <summary>
                /// Grid column width; when null the grid's default width is kept.
                /// </summary>
                [JsonProperty("width")]
                public double? Width { get; set; }
            }
        }

        /// <summary>
        /// Settings for writing the output file; each export column is built from display values by
        /// ViewLineList.Export.
        /// </summary>
        [JsonObject]
        internal class ExportFormat {
            #region DeprecatedCode
            [JsonProperty("textDataType")]
            [Obsolete("互換性のために残されています。")]
            public string TextDataTypeString {
                get { return TextDataType == 0 ? "csv" : TextDataType == 1 ? "tsv" : null; }
                set { TextDataType = value == "csv" ? 0 : value == "tsv" ? 1 : -1; }
            }
            private int _textDataType;
            private int TextDataType {
                get => _textDataType;
                set {
                    _textDataType = value;
                    switch (value) {
                        case 0:
                            Delimiter = ",";
                            break;
                        case 1:
                            Delimiter = "\t";
                            break;
                    }
                }
            }

            [JsonProperty("headerExist")]
            [Obsolete("互換性のために残されています。")]
            public bool HeaderExist {
                get => HasHeaderRecord;
                set => HasHeaderRecord = value;
            }

            [JsonProperty("LFC")]
            [Obsolete("互換性のために残されています。")]
            public string LFC { get; set; } = "\r";

            #endregion DeprecatedCode
            [JsonProperty("delimiter")]
            public string Delimiter { get; set; }

            [JsonProperty("hasHeaderRecord")]
            public bool HasHeaderRecord { get; set; }

            [JsonProperty("filter")]
            public string Filter { get; set; }

            [JsonProperty("encoding")]
            public string Encoding { get; set; }

            /// <summary>
            /// Each export column's Sources are looked up first as display headers and then as
            /// display sources; a null Sources array gives an empty field.
            /// </summary>
            [JsonProperty("columns")]
            public ExportColum[] Colums { get; set; }

            /// <summary>
            /// Same fallback as on import: an unknown or null name gives UTF-8.
            /// </summary>
            public System.Text.Encoding EncodingType {
                get {
                    try {
                        return System.Text.Encoding.GetEncoding(Encoding);
                    } catch (Exception) {
                        return System.Text.Encoding.GetEncoding("UTF-8");
                    }
                }
            }
            [JsonObject]
            internal class ExportColum {
                [JsonProperty("header")]
                public string Header { get; set; }

                [JsonProperty("sources")]
                public string[] Sources { get; set; }
            }
        }
        /// <summary>
        /// Pairs a display-column index with the Default value that fills it when the file has no
        /// matching field.
        /// </summary>
        public struct IndexAndDefaultValueContainer {
            public IndexAndDefaultValueContainer(int Index, string Default) {
                this.Index = Index;
                this.Default = Default;
            }
            public int Index { get; }
            public string Default { get; }
        }

        /// <summary>
        /// Returns a container for each display column whose Source (null counted as "") is not
        /// among the given file headers. For example, with headers [Id, Name] and display sources
        /// Id, Memo and null, columns 1 and 2 are returned with their Default values. A duplicate
        /// header makes GetImportHeaderMap throw.
        /// </summary>
        public IndexAndDefaultValueContainer[] GetAdditionalDisplayData(string[] headers) {
            List<IndexAndDefaultValueContainer> containers = new List<IndexAndDefaultValueContainer>();
            var importHeaders = Import.GetImportHeaderMap(headers);
            for (int i = 0; i < Display.Columns.Length; i++) {
                var col = Display.Columns[i];
                string value = col.Source ?? "";
                if (!importHeaders.ContainsKey(value)) {
                    containers.Add(new IndexAndDefaultValueContainer(i, col.Default));
                }

            }
            return containers.ToArray();
        }
    }
}
