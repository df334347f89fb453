/*
 * Appends text to a file in a named encoding, creating the folder first when it is missing.
 */
using System.IO;
using System.Text;

namespace UserAuthority.Common
{
    /// <summary>
    /// 文件操作
    /// </summary>
    public class FilesOperation
    {
        /// <summary>
        /// 以指定编码把文本追加到文件，文件夹不存在时创建
        /// </summary>
        public void SaveFile(string folder, string fileName, string text, string encodingName)
        {
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            // File.AppendAllText creates the file if it is absent. Encoding.GetEncoding throws for
            // an unknown encoding name.
            File.AppendAllText(Path.Combine(folder, fileName), text, Encoding.GetEncoding(encodingName));
        }
    }
}
