/*
 * Checks that ViewLineList imports CSV or TSV files into rows and exports them under the converter
 * held in AppStaticData.ConvertConfig. Each test first loads a converter, either from JSON text or
 * from a shipped file. It then writes input files into its own temporary directory and imports
 * them. Last, it asserts the row values, the return codes or the exported file.
 */
using System;
using System.IO;
using System.Text;

using Newtonsoft.Json;
using Xunit;

using ZalneRel.CSVerter.Models;

namespace ZalneRel.CSVerter.Tests {
    // AppStaticData is process-wide, so every test that sets it stays in this one class.
    public class ViewLineListTests : IDisposable {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh directory under the
        /// system temp path.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ViewLineListTests() {
            Directory.CreateDirectory(dir);
        }

        public void Dispose() {
            // The recursive delete also removes any exported files the test wrote there.
            Directory.Delete(dir, true);
        }

        // Regex rules, a default and choices, over one import field "code".
        private const string RulesConverter = @"{
            ""import"": { ""delimiter"": "","", ""hasHeaderRecord"": true },
            ""display"": { ""columns"": [
                { ""header"": ""second"", ""source"": ""code"", ""regex"": ""(?<a>\\d)-(?<b>\\d)"", ""regex_index"": 1, ""regex_group"": ""b"" },
                { ""header"": ""third"", ""source"": ""code"", ""regex"": ""\\d-\\d"", ""regex_index"": 2 },
                { ""header"": ""kind"", ""source"": ""none"", ""default"": ""B"", ""choices"": [ ""A"", ""B"" ] } ] } }";

        private static void UseConverter(string json) {
            // This replaces the shared converter for the whole process, so it has to run before
            // the list imports or exports anything.
            AppStaticData.ConvertConfig = JsonConvert.DeserializeObject<ConvertConfig>(json);
        }

        // As MainVM loads the converter, from the build output beside the program.
        private static void UseShippedConverter(string name) {
            // The path is built from the test build output, so the converter folder must be copied
            // there for these tests to run.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "converter", name);
            UseConverter(File.ReadAllText(path, Encoding.GetEncoding("utf-8")));
        }

        private const string Orders = "注文番号,氏名,住所,電話番号\r\n";
        /// <summary>
        /// One header row and one order row, both ending in CRLF.
        /// </summary>
        private const string OneOrder = Orders + "A001,山田太郎,〒100-0001 東京都1-1,03-1111-2222\r\n";

        private string Write(string name, string text) {
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ImportsTwoFilesAndExportsThemWithTheDefaultConverter() {
            UseShippedConverter("default.json");
            var list = new ViewLineList();
            var one = Write("one.csv", Orders + "A001,山田太郎,〒100-0001 東京都千代田区1-1,03-1111-2222\r\n");
            var two = Write("two.csv", Orders + "A002,佐藤花子,〒530-0001 大阪府大阪市北区2-2,06-3333-4444\r\n");

            // The array overload of Import returns null when every file loads.
            Assert.Null(list.Import(new[] { one, two }));
            var output = Path.Combine(dir, "out.tsv");
            Assert.Equal(Results.Success, list.Export(output));

            // Byte for byte, the UTF-8 byte order mark included.
            Assert.Equal(Encoding.UTF8.GetBytes(
                "\uFEFFお届け先\t郵便番号\t住所\t電話番号\t備考\tお届け日\r\n" +
                "山田太郎\t100-0001\t東京都千代田区1-1\t03-1111-2222\t宅配便A001\t\r\n" +
                "佐藤花子\t530-0001\t大阪府大阪市北区2-2\t06-3333-4444\t宅配便A002\t\r\n"),
                File.ReadAllBytes(output));
        }

        [Fact]
        public void ImportAppliesRegexIndexAndGroupAndDefaults() {
            UseConverter(RulesConverter);
            var list = new ViewLineList();

            // With "1-2 3-4", the first rule takes match 1, which is "3-4", and its group b gives
            // "4". The second rule asks for match 2 of only two matches, so it yields the error
            // marker. The field "none" is not in the file, so kind falls back to "B".
            Assert.True(list.Import(Write("rules.csv", "code\r\n1-2 3-4\r\n")));

            Assert.Equal("4", list[0][0].Value);
            Assert.Equal("<Regex IndexError>", list[0][1].Value);
            Assert.Equal("B", list[0][2].Value);
        }

        [Fact]
        public void ChoicesFollowTheConverterAfterClear() {
            UseShippedConverter("default.json");
            var list = new ViewLineList();
            Assert.True(list.Import(Write("one.csv", OneOrder)));
            list.Clear();

            UseConverter(RulesConverter);
            Assert.True(list.Import(Write("rules.csv", "code\r\n1-2 3-4\r\n")));

            // The third column's choices must come from the converter loaded after Clear, not from
            // default.json.
            Assert.Equal(new[] { "A", "B" }, list[0].ComboBokItems[2]);
        }

        [Fact]
        public void OlderConverterFormImportsWithoutHeaderAndExportsWithNotice() {
            UseShippedConverter("legacy.json");
            var list = new ViewLineList();

            // The legacy converter reads tab-separated input with no header row.
            Assert.Null(list.Import(new[] { Write("members.tsv", "1001\t山田太郎\ttaro@example.com\r\n") }));
            var output = Path.Combine(dir, "out.csv");

            // Export still writes the file but returns the compatibility notice instead of
            // Success.
            Assert.Equal(Results.Compatibility_Notification, list.Export(output));
            Assert.Equal("会員番号,宛名,メール\r\n1001,山田太郎,taro@example.com\r\n", File.ReadAllText(output));
        }

        [Fact]
        public void ImportStopsAtTheFirstFailingFileAndKeepsEarlierRows() {
            UseShippedConverter("default.json");
            var list = new ViewLineList();
            var good = Write("good.csv", OneOrder);
            var repeated = Write("repeated.csv", "注文番号,注文番号\r\nA002,A003\r\n");

            // A repeated header makes the second file fail. Its path comes back, the third file is
            // never read, and the first file's row stays.
            Assert.Equal(repeated, list.Import(new[] { good, repeated, good }));
            Assert.Single(list);
        }

        [Fact]
        public void ExportSkipsUncheckedRowsAndFailsOnAnUnknownSource() {
            UseShippedConverter("default.json");
            var list = new ViewLineList();
            Assert.True(list.Import(Write("orders.csv", OneOrder +
                "A002,佐藤花子,〒530-0001 大阪府2-2,06-3333-4444\r\n")));
            // A row with ShouldExport cleared is left out of the output.
            list[0].ShouldExport = false;
            var output = Path.Combine(dir, "out.tsv");

            Assert.Equal(Results.Success, list.Export(output));
            Assert.Equal(new[] { "お届け先\t郵便番号\t住所\t電話番号\t備考\tお届け日", "佐藤花子\t530-0001\t大阪府2-2\t06-3333-4444\t宅配便A002\t" },
                File.ReadAllLines(output));

            // Changing the shared converter after import shows that Export reads it at export
            // time. An unknown source makes Export fail and leave no file behind.
            AppStaticData.ConvertConfig.Export.Colums[0].Sources = new[] { "不明" };
            var failed = Path.Combine(dir, "failed.tsv");
            Assert.Equal(Results.Failure, list.Export(failed));
            Assert.False(File.Exists(failed));
        }
    }
}
