/*
 * Reads one value from an INI file. The key is converted by ToString so enum members serve as
 * keys, the default comes back when the key is absent, and values longer than the 1024-character
 * buffer are truncated.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace SolneNo.UpdateCheck.UpdateControl.Util
{
    class INIManager
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder value, int size, string filePath);

        public static string GetString(string section, object key, string defaultValue, string filePath)
        {
            StringBuilder value = new StringBuilder(1024);
            GetPrivateProfileString(section, key.ToString(), defaultValue, value, value.Capacity, filePath);
            return value.ToString();
        }
    }
}
