/*
 * Holds app-wide state in static properties. DefaultConverterPath reads and writes the
 * defaultConverterPath key in the General section of IniFile, so IniFile must be set before that
 * property is used.
 */
using System.Windows;

using static ZalneRel.CSVerter.Models.ConvertConfig;
namespace ZalneRel.CSVerter.Models {
    internal static class AppStaticData {
        public static IniFile IniFile { get; set; }
        public static ConvertConfig ConvertConfig { get; set; }
        public static string DropedFilePath { get; set; }
        public static string DefaultConverterPath {
            get => IniFile["General", "defaultConverterPath"];
            set => IniFile["General", "defaultConverterPath"] = value;
        }
        public static string CurrentConverterPath { get; set; }
    }
}
