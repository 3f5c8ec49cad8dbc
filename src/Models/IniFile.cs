/*
 * Reads and writes string values in one INI file through the Win32 private-profile functions,
 * addressed by section and key; each call goes straight to the file and nothing is cached.
 */
namespace ZalneRel.CSVerter.Models
{
    using System.Runtime.InteropServices;
    using System.Text;

    using Newtonsoft.Json;

    class IniFile
    {
        private string filePath;

        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileString(string lpApplicationName, string lpKeyName, string lpDefault, StringBuilder lpReturnedstring, int nSize, string lpFileName);

        [DllImport("kernel32.dll")]
        private static extern int WritePrivateProfileString(string lpApplicationName, string lpKeyName, string lpstring, string lpFileName);

        public IniFile(string filePath)
        {
            this.filePath = filePath;
        }

        /// <summary>
        /// Reading a missing key returns an empty string; a value longer than 255 characters comes
        /// back cut short, since the API fills at most the 256-character buffer including its
        /// terminator.
        /// </summary>
        public string this[string section, string key]
        {
            get
            {
                var temp = new StringBuilder(256);
                GetPrivateProfileString(section, key, string.Empty, temp, temp.Capacity, this.filePath);
                return temp.ToString();
            }

            set
            {
                WritePrivateProfileString(section, key, value, this.filePath);
            }
        }

        /// <summary>
        /// Works like the indexer's getter, but returns defaultvalue when the key is absent.
        /// </summary>
        public string GetValue(string section, string key, string defaultvalue)
        {
            var temp = new StringBuilder(256);
            GetPrivateProfileString(section, key, defaultvalue, temp, temp.Capacity, this.filePath);
            return temp.ToString();
        }

    }
}
