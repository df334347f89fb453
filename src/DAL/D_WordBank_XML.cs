/*
 * Reads and writes the multi-language XML files, a word bank of per-language texts and a map from
 * form controls to word codes. Each reader replaces the table passed by reference with a new one
 * and fills it from the file, leaving it empty when the file does not exist. GetMultiLanguageWords
 * reads both files on every call and joins them by word code to give one form's control texts in
 * one language.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;

namespace UserAuthority.DAL
{
    /// <summary>
    /// 多语言XML文件（字库、窗体控件与字库对应关系）的读写，格式与D_MultiLanguage导出的相同
    /// </summary>
    public class D_WordBank_XML
    {
        /// <summary>
        /// 保存字库(WordCode, LanguageCode, LanguageText)到XML文件
        /// </summary>
        public void _WriteDtToXmlMultiWordBank(string filePath, DataTable dt)
        {
            try
            {
                // The parent folder is created first so that Save below has somewhere to write.
                string directoryName = Path.GetDirectoryName(filePath);
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                XmlDocument xmlDoc = new XmlDocument();
                // The declaration names utf-8, matching the encoding XmlDocument.Save writes.
                xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", ""));
                XmlNode root = xmlDoc.CreateElement("MultiLanguageWordBank");
                xmlDoc.AppendChild(root);

                // Sorting before grouping makes the WordCode elements come out in ascending code
                // order. Rows inside a group keep their input order. For example, rows (B,en),
                // (A,zh), (A,en) give A with zh then en, followed by B with en.
                var data = from r in dt.AsEnumerable().OrderBy(r => r.Field<string>("WordCode"))
                           group r by r.Field<string>("WordCode") into m
                           select m;
                foreach (var q in data)
                {
                    XmlElement wordNode = xmlDoc.CreateElement("WordCode");
                    // One WordCode element per distinct code, with a Language child for each of
                    // its rows.
                    wordNode.SetAttribute("Code", q.Key);
                    foreach (DataRow qq in q)
                    {
                        XmlElement languageNode = xmlDoc.CreateElement("Language");
                        languageNode.SetAttribute("LanguageCode", qq.Field<string>("LanguageCode"));
                        languageNode.SetAttribute("LanguageText", qq.Field<string>("LanguageText"));
                        wordNode.AppendChild(languageNode);
                    }
                    root.AppendChild(wordNode);
                }
                // Save replaces any existing file at this path.
                xmlDoc.Save(filePath);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 读取字库XML文件到dt(WordCode, LanguageCode, LanguageText)，文件不存在时为空表
        /// </summary>
        public void _ReadXmlToDtMultiWordBank(string filePath, ref DataTable dt)
        {
            try
            {
                // The caller's table is replaced, not filled, so a table passed in is never
                // modified.
                dt = new DataTable();
                dt.Columns.Add("WordCode");
                dt.Columns.Add("LanguageCode");
                dt.Columns.Add("LanguageText");
                // A missing file leaves an empty table with the three columns, so the joins below
                // still work.
                if (!File.Exists(filePath))
                {
                    return;
                }
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(filePath);
                // GetElementsByTagName searches all descendants, not only direct children.
                foreach (XmlElement wordNode in xmlDoc.DocumentElement.GetElementsByTagName("WordCode"))
                {
                    foreach (XmlElement languageNode in wordNode.GetElementsByTagName("Language"))
                    {
                        // GetAttribute returns an empty string for a missing attribute, so no cell
                        // here is ever null.
                        dt.Rows.Add(wordNode.GetAttribute("Code"), languageNode.GetAttribute("LanguageCode"), languageNode.GetAttribute("LanguageText"));
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 读取窗体控件与字库对应关系XML文件到dt(WeighingType, FormName, ControlName, WordCode)，文件不存在时为空表
        /// </summary>
        public void _ReadXmlToDtFormWordMapping(string filePath, ref DataTable dt)
        {
            try
            {
                dt = new DataTable();
                dt.Columns.Add("WeighingType");
                dt.Columns.Add("FormName");
                dt.Columns.Add("ControlName");
                dt.Columns.Add("WordCode");
                if (!File.Exists(filePath))
                {
                    return;
                }
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(filePath);
                foreach (XmlElement typeNode in xmlDoc.DocumentElement.GetElementsByTagName("WeighingType"))
                {
                    foreach (XmlElement formNode in typeNode.GetElementsByTagName("Form"))
                    {
                        foreach (XmlElement mappingNode in formNode.GetElementsByTagName("Mapping"))
                        {
                            // Each Mapping row carries the Type and Name of its enclosing
                            // WeighingType and Form elements.
                            dt.Rows.Add(typeNode.GetAttribute("Type"), formNode.GetAttribute("Name"),
                                mappingNode.GetAttribute("ControlName"), mappingNode.GetAttribute("WordCode"));
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取窗体在指定语言下的控件文本(ControlName, ControlText)
        /// </summary>
        public DataTable GetMultiLanguageWords(string formName, string language, string filePathMapping, string filePathWordBank)
        {
            try
            {
                DataTable dtMapping = null;
                DataTable dtWordBank = null;
                // Both files are read anew on every call, so edits to them show up without
                // restarting.
                _ReadXmlToDtFormWordMapping(filePathMapping, ref dtMapping);
                _ReadXmlToDtMultiWordBank(filePathWordBank, ref dtWordBank);

                DataTable dtRetval = new DataTable();
                dtRetval.Columns.Add("ControlName");
                dtRetval.Columns.Add("ControlText");
                // WordCodes are trimmed before the join, so " W1" in one file matches "W1" in the
                // other. FormName and LanguageCode must match exactly, and WeighingType is
                // ignored. For example, a mapping (frmX, btnOK, W1) with word rows (W1, en, "OK")
                // and (W1, zh, …) gives (btnOK, "OK") for language "en".
                var query = from m in dtMapping.AsEnumerable()
                            join w in dtWordBank.AsEnumerable() on m.Field<string>("WordCode").Trim() equals w.Field<string>("WordCode").Trim()
                            where m.Field<string>("FormName") == formName && w.Field<string>("LanguageCode") == language
                            select new { ControlName = m.Field<string>("ControlName"), ControlText = w.Field<string>("LanguageText") };
                foreach (var q in query)
                {
                    dtRetval.Rows.Add(q.ControlName, q.ControlText);
                }
                return dtRetval;
            }
            catch
            {
                throw;
            }
        }
    }
}
