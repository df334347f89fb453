/*
 * Exports the multilingual text data from two tables in the AMMWS_Language database into two XML
 * files. SaveXmlFile reads the form-to-word mapping table and the word table, then passes both to
 * SaveDtToXmlControl, which can also be called directly with tables from elsewhere. The mapping
 * file nests WeighingType, Form and Mapping elements, and the word-bank file nests WordCode and
 * Language elements. Each file is written to its path after its folder is created if needed and
 * any old file is deleted.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Xml;
using System.IO;

namespace UserAuthority.DAL
{
    public class D_MultiLanguage
    {
        /// <summary>
        /// Reads every row and column of the mapping table, using a new DB instance for each call.
        /// </summary>
        private DataTable _GetMappingDt()
        {
            DataTable dt = null;
            string sql = @"
 select * from AMMWS_Language.dbo.t_SYS_FormWordMapping
";
            dbHelper.DB db = new dbHelper.DB();
            dt = db.ExecuteDataTable(sql);
            return dt;
        }

        /// <summary>
        /// Works like _GetMappingDt, for the table of words in each language.
        /// </summary>
        private DataTable _GetWordBankDt()
        {
            DataTable dt = null;
            string sql = @"
 select * from AMMWS_Language.dbo.t_SYS_MultiLanguageWords
";
            dbHelper.DB db = new dbHelper.DB();
            dt = db.ExecuteDataTable(sql);
            return dt;
        }

        /// <summary>
        /// 保存XML文件
        /// </summary>
        /// <param name="pMappingPath">映射文件</param>
        /// <param name="pWordBankPath">字库文件</param>
        public void SaveXmlFile(string pMappingPath, string pWordBankPath)
        {
            // Both queries run as arguments before anything is written, so a failed query leaves
            // both files untouched.
            SaveDtToXmlControl(_GetMappingDt(), _GetWordBankDt(), pMappingPath, pWordBankPath);
        }

        /// <summary>
        /// 保存Dt到XML(空间名_控件名)
        /// </summary>
        /// <param name="pDtMapping"></param>
        /// <param name="pDtWordBank"></param>
        /// <param name="pMappingPath"></param>
        /// <param name="pWordBankPath"></param>
        public void SaveDtToXmlControl(DataTable pDtMapping, DataTable pDtWordBank, string pMappingPath, string pWordBankPath)
        {
            try
            {

                // If either table is null, neither file is written, even when the other table is
                // present.
                if (pDtMapping == null || pDtWordBank == null)
                    return;

                //保存映射XML文件
                string filePath = pMappingPath;

                // A bare file name resolves to the current directory.
                string directoryName = Path.GetDirectoryName(Path.GetFullPath(filePath));

                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                // This second check means the document is built only when the folder exists after
                // the create attempt.
                if (Directory.Exists(directoryName))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    //加入XML的声明段落,<?xml version="1.0" encoding="utf-8"?>
                    XmlNode node = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");
                    xmlDoc.AppendChild(node);

                    //加入一个根元素
                    XmlNode root = xmlDoc.CreateElement("MultiLanguageFormWordMapping");
                    xmlDoc.AppendChild(root);

                    String _FormName = "";

                    // Groups come out in the order in which each WeighingType first appears in the
                    // table. Each group becomes one WeighingType element whose Type is taken from
                    // the group's first row.
                    var data = from r in pDtMapping.AsEnumerable()
                               group r by r.Field<string>("WeighingType") into m
                               select m;

                    data.ToList().ForEach(q =>
                    {
                        XmlNode weighingTypeNode = xmlDoc.CreateNode(XmlNodeType.Element, "WeighingType", null);
                        ((XmlElement)weighingTypeNode).SetAttribute("Type", q.First().Field<string>("WeighingType"));

                        // Within a weighing type, forms are sorted by name and each gets one Form
                        // element; its Mapping children follow the table's row order, one per row,
                        // each holding ControlName and WordCode.
                        var forms = from r in q.AsEnumerable()
                                    group r by r.Field<string>("FormName") into m
                                    orderby m.First().Field<string>("FormName")
                                    select m;
                        forms.ToList().ForEach(q1 =>
                        {
                            // _FormName is shared by all iterations and only holds the name of the
                            // form currently being built.
                            _FormName = q1.First().Field<string>("FormName");

                            XmlNode formNode = xmlDoc.CreateNode(XmlNodeType.Element, "Form", null);
                            ((XmlElement)formNode).SetAttribute("Name", _FormName);

                            q1.ToList().ForEach(qq =>
                            {
                                //加入一个节点元素
                                XmlNode mappingNode = xmlDoc.CreateNode(XmlNodeType.Element, "Mapping", null);
                                ((XmlElement)mappingNode).SetAttribute("ControlName", qq.Field<string>("ControlName"));
                                ((XmlElement)mappingNode).SetAttribute("WordCode", qq.Field<string>("WordCode"));
                                formNode.AppendChild(mappingNode);
                            });

                            weighingTypeNode.AppendChild(formNode);

                        });


                        root.AppendChild(weighingTypeNode);
                    });

                    //存在则删除
                    // The old file is deleted only once the new document is built, so a failure
                    // while building it leaves the old mapping file in place.
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    // Save writes the file in the utf-8 encoding named in the declaration.
                    xmlDoc.Save(filePath);
                }


                //保存字库XML文件
                filePath = pWordBankPath;

                // The word-bank file goes through the same folder checks, based on its own path.
                directoryName = Path.GetDirectoryName(Path.GetFullPath(filePath));

                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                if (Directory.Exists(directoryName))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    //加入XML的声明段落,<?xml version="1.0" encoding="utf-8"?>
                    XmlNode node = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");
                    xmlDoc.AppendChild(node);

                    //加入一个根元素
                    XmlNode root = xmlDoc.CreateElement("MultiLanguageWordBank");
                    xmlDoc.AppendChild(root);

                    String _WordCode = "";

                    // Rows are sorted by WordCode before grouping, and each group becomes one
                    // WordCode element holding one Language element per row. The ToString call
                    // after Field<string> throws if a WordCode is null, before the old word-bank
                    // file is touched.
                    var data = from r in pDtWordBank.AsEnumerable().OrderBy(r => r.Field<string>("WordCode"))
                               group r by r.Field<string>("WordCode") into m
                               select m;

                    data.ToList().ForEach(q =>
                    {
                        // q.First() is the group's first row after sorting, and every row in the
                        // group shares this code.
                        _WordCode = q.First().Field<string>("WordCode").ToString();

                        XmlNode formNode = xmlDoc.CreateNode(XmlNodeType.Element, "WordCode", null);
                        ((XmlElement)formNode).SetAttribute("Code", _WordCode);

                        // OrderBy is a stable sort, so Language elements with the same code keep
                        // the table's row order.
                        q.ToList().ForEach(qq =>
                            {
                                //加入一个节点元素
                                XmlNode mappingNode = xmlDoc.CreateNode(XmlNodeType.Element, "Language", null);
                                ((XmlElement)mappingNode).SetAttribute("LanguageCode", qq.Field<string>("LanguageCode"));
                                ((XmlElement)mappingNode).SetAttribute("LanguageText", qq.Field<string>("LanguageText"));
                                formNode.AppendChild(mappingNode);
                            });

                        root.AppendChild(formNode);

                    });

                    //存在则删除
                    // This step is independent of the mapping file, so a failure here leaves the
                    // new mapping file written and the old word-bank file in place.
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    xmlDoc.Save(filePath);
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
