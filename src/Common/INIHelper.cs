/*
 * Static read and write helpers that build a new IniFile for the given path on every call.
 */
namespace UserAuthority.Common
{
    /// <summary>
    /// INI文件读写（基于IniFile）
    /// </summary>
    public class INIHelper
    {
        public static string Read(string section, string key, string path)
        {
            return new IniFile(path).IniReadValue(section, key);
        }

        public static void Write(string section, string key, string value, string path)
        {
            new IniFile(path).IniWriteValue(section, key, value);
        }
    }
}
