using System;
using System.IO;
using System.Text;

using Newtonsoft.Json;
using Xunit;

using ZalneRel.CSVerter.Models;

namespace ZalneRel.CSVerter.Tests {
    // AppStaticData is process-wide, so every test that sets it stays in this one class.
    public class ViewLineListTests : IDisposable {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ViewLineListTests() {
            Directory.CreateDirectory(dir);
        }

        public void Dispose() {
            Directory.Delete(dir, true);
        }

        // As MainVM loads the converter, from the build output beside the program.
        private static void UseShippedConverter(string name) {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "converter", name);
            AppStaticData.ConvertConfig = JsonConvert.DeserializeObject<ConvertConfig>(File.ReadAllText(path, Encoding.GetEncoding("utf-8")));
        }

        private string Write(string name, string text) {
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ImportsTwoFilesAndExportsThemWithTheDefaultConverter() {
            UseShippedConverter("default.json");
            var list = new ViewLineList();
            var one = Write("one.csv", "注文番号,氏名,住所,電話番号\r\nA001,山田太郎,〒100-0001 東京都千代田区1-1,03-1111-2222\r\n");
            var two = Write("two.csv", "注文番号,氏名,住所,電話番号\r\nA002,佐藤花子,〒530-0001 大阪府大阪市北区2-2,06-3333-4444\r\n");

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
    }
}
