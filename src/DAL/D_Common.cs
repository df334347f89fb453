/*
 * Prepares the user-authority data the first time an instance is created in a run, and keeps a
 * current user group after that. First-time setup sends SQL that creates the user, group,
 * group-authority, group-mapping and finger tables if they are missing. It then seeds the sa and
 * level-1 to level-3 groups with one user each and loads the menu, authority and menu-authority
 * tables into Mtd's static fields, either from XML files or from the database. Finally it
 * generates authority rows for each group that did not exist before the run. Later instances only
 * fill a blank Mtd.UserGroupNo from the group flagged IsDefault. The XML helpers write a DataTable
 * as Row elements with one attribute per column and read it back the same way, and two public
 * helpers convert Chinese text between simplified and traditional script.
 */
using System;
using System.Linq;
using System.Text;
using UserAuthority.Common;
using UserAuthority.dbHelper;
using System.Data;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Collections;

namespace UserAuthority.DAL
{
    /// <summary>
    /// The constructor holds the one-time setup, so creating an instance can send SQL and create
    /// files. All setup state lives in static members of Mtd; this class declares no fields of its
    /// own.
    /// </summary>
    public class D_Common
    {
        /// <summary>
        /// 获取默认用户组
        /// </summary>
        public string GetDefaultGroup()
        {
            // Returns the UserGroupNo of the first row whose IsDefault is 1, or an empty string
            // when ExecuteDataTable yields null or no rows. If several groups are flagged, the
            // query has no ORDER BY, so which one comes first is up to the server.
            try
            {
                DB oDb = new DB();
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(@"
 select UserGroupNo from t_SYS_UserGroup where IsDefault=1
");

                DataTable dt = oDb.ExecuteDataTable(strSql.ToString());
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["UserGroupNo"].ToString();
                }
                else
                {
                    return "";
                }
            }
            catch
            {
                // The bare throw rethrows the original exception with its stack trace; the same
                // catch in the other methods here adds no handling of its own.
                throw;
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string _SqlText(string pStr)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal, e.g.
            // it's becomes it''s. Null maps to an empty string, so the literal becomes two quotes
            // with nothing between.
            return pStr == null ? "" : pStr.Replace("'", "''");
        }

        #region 保存与读取xml方法

        /// <summary>
        /// 创建xml文件，基础版本，不附带初始化数据
        /// </summary>
        /// <param name="pFilePath">文件路径</param>
        private void _CreateXmlFile(string pFilePath)
        {
            // Does nothing when the file already exists, so existing content is never overwritten
            // here. Otherwise it creates the missing folder and writes a file holding only the XML
            // declaration and an empty Root element.
            try
            {
                // 文件是否存在
                if (!File.Exists(pFilePath))
                {
                    // 创建文件夹
                    string strDirPath = Path.GetDirectoryName(pFilePath);
                    if (!Directory.Exists(strDirPath))
                    {
                        Directory.CreateDirectory(strDirPath);
                    }
                    if (Directory.Exists(strDirPath))
                    {
                        XmlDocument doc = new XmlDocument();
                        XmlNode declaNode = doc.CreateXmlDeclaration("1.0", "utf-8", "");
                        doc.AppendChild(declaNode);
                        XmlNode root = doc.CreateElement("Root");
                        doc.AppendChild(root);
                        doc.Save(pFilePath);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存dt数据到指定地址的xml文件，格式为[Root][Row][XXX.../][.../].../Root]
        /// </summary>
        /// <param name="pFilePath">文件路径</param>
        /// <param name="pDt">数据</param>
        protected void _SaveDtToXml(string pFilePath, DataTable pDt)
        {
            try
            {
                // A null or empty table returns before anything is deleted, so an existing file is
                // left as it was, including the bare Root file from _CreateXmlFile.
                if (pDt == null || pDt.Rows.Count < 1)
                {
                    return;
                }
                //删除已有文件
                if (File.Exists(pFilePath))
                {
                    // The old file is removed first so the new document fully replaces it instead
                    // of adding to earlier rows.
                    File.Delete(pFilePath);
                }
                //保存文件
                // 创建文件夹
                string strDirPath = Path.GetDirectoryName(pFilePath);
                if (!Directory.Exists(strDirPath))
                {
                    Directory.CreateDirectory(strDirPath);
                }
                if (Directory.Exists(strDirPath))
                {
                    XmlDocument doc = new XmlDocument();
                    XmlNode declaNode = doc.CreateXmlDeclaration("1.0", "utf-8", "");
                    doc.AppendChild(declaNode);
                    XmlNode root = doc.CreateElement("Root");
                    doc.AppendChild(root);
                    
                    // 插入节点
                    foreach (DataRow row in pDt.Rows)
                    {
                        // Each DataRow becomes one Row element, and each column becomes an
                        // attribute named after the column holding the value's ToString text, so
                        // DBNull is written as an empty attribute. For example, the built-in menu
                        // row M003 gives a Row with MenuNo M003, ParentMenuNo M001 and an empty
                        // WordCode.
                        XmlNode node = doc.CreateNode(XmlNodeType.Element, "Row", null);
                        foreach (DataColumn col in pDt.Columns)
                        {
                            ((XmlElement)node).SetAttribute(col.ColumnName, row[col.ColumnName].ToString());
                        }
                        // Rows are appended in the table's row order, which _ReadXmlToDt later
                        // reproduces.
                        root.AppendChild(node);
                    }
                    doc.Save(pFilePath);
                }
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 读取指定地址的xml文件到dt，格式为[Root][Row][XXX.../][.../].../Root]
        /// </summary>
        /// <param name="pFilePath">文件路径</param>
        /// <param name="pDt">数据</param>
        protected void _ReadXmlToDt(string pFilePath, ref DataTable pDt)
        {
            try
            {
                // pDt is replaced by a new empty table before anything else, so a missing file
                // gives the caller an empty table rather than leaving its old one in place.
                pDt = new DataTable();

                if (File.Exists(pFilePath))
                {
                    XmlDocument doc = new XmlDocument();
                    // Load throws on malformed XML, and the bare throw below passes that exception
                    // to the caller.
                    doc.Load(pFilePath);
                    if (doc != null)
                    {
                        // Works as a first-row flag: 0 until the columns have been built, then 1.
                        int isCreateDtColumn = 0;
                        // GetElementsByTagName matches Row elements at any depth under the root,
                        // in document order.
                        XmlNodeList nodeList = doc.DocumentElement.GetElementsByTagName("Row");
                        foreach (XmlNode node in nodeList)
                        {                          
                            
                            XmlElement xmlElement = node as XmlElement;
                            if (xmlElement != null)
                            {
                                // 第一次循环建立Dt列
                                if (isCreateDtColumn == 0)
                                {
                                    // Columns come only from the attributes of the first Row
                                    // element, and each is added as a string column.
                                    foreach (XmlAttribute item in xmlElement.Attributes)
                                    {
                                        pDt.Columns.Add(item.Name);
                                    }
                                    isCreateDtColumn = 1;
                                }


                                DataRow row = pDt.NewRow();
                                // Each later row may use only attribute names the first row had,
                                // because the DataRow indexer throws for an unknown column.
                                // Attributes the first row had but this row lacks stay DBNull.
                                foreach (XmlAttribute item in xmlElement.Attributes)
                                {
                                    row[item.Name] = xmlElement.GetAttribute(item.Name);
                                }
                                pDt.Rows.Add(row);
                            }
                        }
                    }
                }               
            }
            catch
            {
                throw;
            }
        }


        #endregion


        /// <summary>
        /// 生成默认菜单数据
        /// </summary>
        /// <param name="pDtMenu">菜单数据</param>
        private void _GenMenuData(ref DataTable pDtMenu)
        {
            try
            {
                // Replaces the caller's table with a fresh table of built-in menu rows. Every
                // column is added by name only, so all nine hold strings.
                pDtMenu = new DataTable();
                pDtMenu.Columns.Add("MenuNo");
                pDtMenu.Columns.Add("ParentMenuNo");
                pDtMenu.Columns.Add("MenuText");
                // Sort holds codes such as M0102 rather than numbers, so any ordering on it is
                // textual, e.g. M0102 before M0103 and M12 before M1201.
                pDtMenu.Columns.Add("Sort");
                pDtMenu.Columns.Add("IsDefaultDisplay");
                pDtMenu.Columns.Add("IsDefaultEnable");
                pDtMenu.Columns.Add("IsValid");
                pDtMenu.Columns.Add("Type");
                pDtMenu.Columns.Add("WordCode");

                // Each row supplies eight values for nine columns, filling MenuNo through Type in
                // order and leaving WordCode DBNull. A ParentMenuNo of 0 marks a top-level menu;
                // any other value is the parent's MenuNo, as M003 sits under M001.
                pDtMenu.Rows.Add(new object[] { "M001", "0", "基本资料", "M01", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M003", "M001", "原料和料桶", "M0102", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M004", "M001", "配方及参数","M0103", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M005", "M001", "退出", "M0106", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M006", "0", "原料管理", "M06", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M007", "M006", "原料条码管理", "M0601", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M008", "M006", "料桶存量调整", "M0602", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M009", "0", "生产管理", "M09", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M010", "M009", "工单管理", "M0901", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M011", "M009", "工单完工上报", "M0902", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M012", "0", "报表查询", "M12", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M013", "M012", "称量记录查询", "M1201", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M014", "M012", "批次条码追溯", "M1202", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M015", "M012", "异常记录查询", "M1203", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M016", "M012", "料桶存量调整记录", "M1204", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M017", "M012", "工单耗用统计", "M1205", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M018", "M012", "料桶入料记录", "M1206", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M019", "M012", "原料耗用查询", "M1207", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M020", "M012", "手动称量查询", "M1208", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M021", "0", "系统设置", "M21", "1", "1", "1", "1" });

                pDtMenu.Rows.Add(new object[] { "M022", "M021", "修改密码", "M2101", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M023", "M021", "语言", "M2102", "1", "1", "1", "1" });
                // Menus nest more than one level deep: M024 to M028 and M053 sit under M023, which
                // in turn sits under M021.
                pDtMenu.Rows.Add(new object[] { "M024", "M023", "简体中文", "M210201", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M025", "M023", "繁體中文", "M210202", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M026", "M023", "English", "M210203", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M027", "M023", "Indonesia", "M210204", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M028", "M023", "TiếngViệt", "M210205", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M053", "M023", "ไทย", "M210205", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M029", "M021", "磅秤参数设置", "M2103", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M030", "M021", "出厂参数设置", "M2104", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M031", "M001", "注销", "M0105", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M032", "M001", "登录", "M0104", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M033", "M021", "用户权限管理", "M2105", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M038", "M033", "用户管理", "M210501", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M034", "M033", "角色管理", "M210502", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M039", "M033", "用户、角色对应关系管理", "M210503", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M035", "M033", "角色权限管理", "M210504", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M036", "0", "其他权限", "M36", "1", "1", "1", "1" });
                pDtMenu.Rows.Add(new object[] { "M037", "M036", "功能按钮", "M3601", "1", "1", "1", "1" });

                // Rows are not added in MenuNo or Sort order; for example M040 comes near the end
                // but has Sort M1200, ahead of M1201.
                pDtMenu.Rows.Add(new object[] { "M040", "M012", "批次称量报表", "M1200", "1", "1", "1", "1" });

                pDtMenu.Rows.Add(new object[] { "M041", "M006", "料桶手工入料", "M0601", "1", "1", "1", "1" });

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 生成默认权限数据
        /// </summary>
        /// <param name="pDtAuth">权限数据</param>
        private void _GenAuthData(ref DataTable pDtAuth)
        {
            try
            {
                // Replaces the caller's table with the built-in authority codes A, D and M, all
                // with AuthType 0, in a fresh three-column string table.
                pDtAuth = new DataTable();
                pDtAuth.Columns.Add("AuthNo");
                pDtAuth.Columns.Add("Notes");
                pDtAuth.Columns.Add("AuthType");

                pDtAuth.Rows.Add(new object[] { "A", "新增", "0" });
                pDtAuth.Rows.Add(new object[] { "D", "删除", "0" });
                pDtAuth.Rows.Add(new object[] { "M", "编辑", "0" });
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 生成菜单和权限对应关系
        /// </summary>
        /// <param name="pDtMenuAuth">菜单与权限对应数据</param>
        private void _GenMenuAuthData(ref DataTable pDtMenuAuth)
        {
            try
            {
                // Replaces the caller's table with built-in menu-to-authority links. ParentAuthNo
                // chains the codes of one menu: A has parent 0, D has parent A, and M has parent
                // D.
                pDtMenuAuth = new DataTable();
                pDtMenuAuth.Columns.Add("MenuNo");
                pDtMenuAuth.Columns.Add("AuthNo");
                pDtMenuAuth.Columns.Add("AuthType");
                pDtMenuAuth.Columns.Add("ParentAuthNo");
                // -1: by default no seeded group receives these rows (see the constructor)
                pDtMenuAuth.Columns.Add("AllRoleDefaultHave").DefaultValue = "-1";

                // Only four values are given, so AllRoleDefaultHave is filled from its column
                // default in every row built here.
                pDtMenuAuth.Rows.Add(new object[] { "M043", "A", "0", "0" });
                pDtMenuAuth.Rows.Add(new object[] { "M043", "D", "0", "A" });
                pDtMenuAuth.Rows.Add(new object[] { "M043", "M", "0", "D" });
                pDtMenuAuth.Rows.Add(new object[] { "M007", "A", "0", "0" });
                pDtMenuAuth.Rows.Add(new object[] { "M007", "D", "0", "A" });
                pDtMenuAuth.Rows.Add(new object[] { "M007", "M", "0", "D" });


            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 从数据库获取菜单信息
        /// </summary>
        /// <param name="pDtMenu">菜单数据</param>
        private void _GetMenuData(ref DataTable pDtMenu)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(@"select MenuNo,ParentMenuNo,MenuText,MenuType,TargetForm,TargetFormParameter,ClickEventParameter,Sort,IsValid
    from t_SYS_Menu where IsValid=1");
                // Loads only menus with IsValid = 1. The columns differ from those of
                // _GenMenuData, e.g. MenuType and TargetForm instead of Type and WordCode.
                pDtMenu = new DB().ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 从数据库获取权限列表信息
        /// </summary>
        /// <param name="pDtAuth">权限数据</param>
        private void _GetAuthData(ref DataTable pDtAuth)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine("select AuthNo,Notes,AuthType from t_SYS_UserAuthority");
                // Loads every row of t_SYS_UserAuthority with the same three columns that
                // _GenAuthData builds.
                pDtAuth = new DB().ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 从数据库获取菜单与权限对应信息
        /// </summary>
        /// <param name="pDtMenuAuth">菜单与权限对应数据</param>
        private void _GetMenuAuthData(ref DataTable pDtMenuAuth)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine("select MenuNo,AuthNo,AuthType,ParentAuthNo,AllRoleDefaultHave from t_SYS_MenuAuthority");
                // Loads every link row, including AllRoleDefaultHave, which the constructor's
                // filters read to decide which groups receive each link.
                pDtMenuAuth = new DB().ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs in one of two modes keyed on the static flag Mtd.IsAppStarted. When the flag is
        /// set, it only fills a blank Mtd.UserGroupNo; otherwise it performs the whole setup. The
        /// flag is set before any SQL runs, so if setup throws, later instances in the same run
        /// still take the short path.
        /// </summary>
        public D_Common()
        {
            // 运行环境为程序启动之后
            if (Mtd.IsAppStarted)
            {
                // 未登录时，将使用默认的权限组
                if (string.IsNullOrWhiteSpace(Mtd.UserGroupNo))
                {
                    // A user who has not logged in gets the default group's number, or an empty
                    // string when no group is flagged IsDefault.
                    Mtd.UserGroupNo = GetDefaultGroup();
                }
            }
            else    // 运行环境为程序启动之前
            {
                Mtd.IsAppStarted = true;
                
                // Collects complete SQL batch strings that are passed together to
                // ExecuteSqlTran_1; each entry is one batch.
                ArrayList arrSql = new ArrayList();

                StringBuilder strSql = new StringBuilder();
                #region 检查主要表是否存在
                // Each CREATE TABLE is wrapped in a sysobjects existence check, so running this
                // batch against a database that already has the tables changes nothing.
                strSql.AppendLine(@"
if (select count(*) from sysobjects where id = object_id('dbo.t_SYS_User')) < 1
begin
	CREATE TABLE [dbo].[t_SYS_User](
		[id] [int] IDENTITY(1,1) NOT NULL,
		[UserNo] [nvarchar](50) NULL,
		[UserName] [nvarchar](50) NULL,
		[Password] [nvarchar](100) NULL,
		[UserNickName] [nvarchar](50) NULL,
		[UserGroupNo] [nvarchar](50) NULL,
		[Notes] [nvarchar](200) NULL,
		[CreateTime] [datetime] NULL,
		[UpdateTime] [datetime] NULL,
		[IsValid] [bit] NULL,
        [CardNo] [nvarchar](50) NULL,
	 CONSTRAINT [PK_t_SYS_User_1] PRIMARY KEY CLUSTERED 
	(
		[id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]
	ALTER TABLE [dbo].[t_SYS_User] ADD  CONSTRAINT [DF_t_SYS_User_IsValid]  DEFAULT ((1)) FOR [IsValid]
end

if (select count(*) from sysobjects where id = object_id('dbo.t_SYS_UserGroup')) < 1
begin
	CREATE TABLE [dbo].[t_SYS_UserGroup](
	    [id] [int] IDENTITY(1,1) NOT NULL,
	    [UserGroupNo] [nvarchar](50) NULL,
	    [UserGroupName] [nvarchar](50) NULL,
	    [UserGroupNameText] [nvarchar](50) NULL,
	    [Notes] [nvarchar](200) NULL,
	    [CreateTime] [datetime] NULL,
	    [UpdateTime] [datetime] NULL,
	    [IsValid] [bit] NULL,
	    [IsDefault] [bit] NULL,
     CONSTRAINT [PK_t_SYS_UserGroup_1] PRIMARY KEY CLUSTERED 
    (
	    [id] ASC
    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
    ) ON [PRIMARY]
    ALTER TABLE [dbo].[t_SYS_UserGroup] ADD  CONSTRAINT [DF_t_SYS_UserGroup_IsValid]  DEFAULT ((1)) FOR [IsValid]
    ALTER TABLE [dbo].[t_SYS_UserGroup] ADD  CONSTRAINT [DF_t_SYS_UserGroup_IsDefault]  DEFAULT ((0)) FOR [IsDefault]
end

if (select count(*) from sysobjects where id = object_id('dbo.t_SYS_UserGroupAuthority')) < 1
begin
	CREATE TABLE [dbo].[t_SYS_UserGroupAuthority](
	    [id] [int] IDENTITY(1,1) NOT NULL,
	    [UserGroupNo] [nvarchar](50) NULL,
	    [MenuNo] [nvarchar](50) NULL,
	    [AuthNo] [nvarchar](50) NULL,
        [ParentAuthNo] [nvarchar](50) NULL,
	    [Notes] [nvarchar](200) NULL,
	    [CreateTime] [datetime] NULL,
	    [AuthType] [tinyint] NULL,
     CONSTRAINT [PK_t_SYS_UserGroupAuthority_1] PRIMARY KEY CLUSTERED 
    (
	    [id] ASC
    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
    ) ON [PRIMARY]
    ALTER TABLE [dbo].[t_SYS_UserGroupAuthority] ADD  CONSTRAINT [DF_t_SYS_UserGroupAuthority_AuthType]  DEFAULT ((0)) FOR [AuthType]
    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'0其他，1普通窗体权限，2用户组，3导航菜单' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N't_SYS_UserGroupAuthority', @level2type=N'COLUMN',@level2name=N'AuthType'
end

if (select count(*) from sysobjects where id = object_id('dbo.t_SYS_UserGroupMapping')) < 1
begin
    CREATE TABLE [dbo].[t_SYS_UserGroupMapping](
	    [id] [int] IDENTITY(1,1) NOT NULL,
	    [UserName] [nvarchar](50) NULL,
	    [UserGroupNo] [nvarchar](50) NULL,
	    [CreateTime] [datetime] NULL,
	    [UpdateTime] [datetime] NULL,
     CONSTRAINT [PK_t_SYS_UserGroupMapping_1] PRIMARY KEY CLUSTERED 
    (
	    [id] ASC
    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
    ) ON [PRIMARY]
end
if (select count(*) from sysobjects where id = object_id('dbo.t_SYS_UserFinger')) < 1
begin
CREATE TABLE [dbo].[t_SYS_UserFinger](
	[id] [bigint] IDENTITY(1,1) NOT NULL,
	[UserNo] [varchar](50) NOT NULL,
	[FingerFPID] [int] NULL,
	[FingerTemplate] [varchar](max) NULL,
	[Notes] [nvarchar](200) NULL,
	[CreateTime] [datetime] NULL,
 CONSTRAINT [PK_t_SYS_UserFinger] PRIMARY KEY CLUSTERED 
(
	[id] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]
end
");
                #endregion

                arrSql.Add(strSql.ToString());
                // arrSql is not cleared after this call, so the same creation batch is passed
                // again later together with the seed batches; its existence checks make the repeat
                // a no-op.
                new DB().ExecuteSqlTran_1(arrSql);

                #region 检测并插入初始化数据

                // The four has flags are read before any seed batch is sent, so each records
                // whether that group existed before this run. Later, only groups created now
                // receive authority rows; because those inserts have no existence checks of their
                // own, this is what keeps a rerun from adding them twice.
                bool hasSa = true;
                strSql.AppendLine(@"
 select id from t_SYS_UserGroup where UserGroupNo = 'sa'
");

                DataTable dtHasSa = new DB().ExecuteDataTable(strSql.ToString());
                if (dtHasSa == null || dtHasSa.Rows.Count < 1)
                {
                    hasSa = false;
                }

                strSql.Clear();
                bool hasl1 = true;
                strSql.AppendLine(@"
 select id from t_SYS_UserGroup where UserGroupNo = 'level-1'
");

                dtHasSa = new DB().ExecuteDataTable(strSql.ToString());
                if (dtHasSa == null || dtHasSa.Rows.Count < 1)
                {
                    hasl1 = false;
                }

                strSql.Clear();
                bool hasl2 = true;
                strSql.AppendLine(@"
 select id from t_SYS_UserGroup where UserGroupNo = 'level-2'
");

                dtHasSa = new DB().ExecuteDataTable(strSql.ToString());
                if (dtHasSa == null || dtHasSa.Rows.Count < 1)
                {
                    hasl2 = false;
                }

                strSql.Clear();
                bool hasl3 = true;
                strSql.AppendLine(@"
 select id from t_SYS_UserGroup where UserGroupNo = 'level-3'
");

                dtHasSa = new DB().ExecuteDataTable(strSql.ToString());
                if (dtHasSa == null || dtHasSa.Rows.Count < 1)
                {
                    hasl3 = false;
                }

                strSql.Clear();
                
                strSql.Clear();
                // Each seed step checks by group number or UserName before inserting, so sending
                // the batch again adds nothing. The user row leaves UserGroupNo unset, and the
                // user's link to the group is stored in t_SYS_UserGroupMapping instead. The text
                // Mtd.md5 returns is placed into the Password literal through {0}.
                strSql.AppendFormat(@"
    if (select count(*) from t_SYS_UserGroup where UserGroupNo = 'sa') < 1
    begin
        -- 不存在用户组sa，新建sa用户组
        insert into t_SYS_UserGroup (
            [UserGroupNo]
            ,[UserGroupName]
            ,[UserGroupNameText]
            ,[Notes]
            ,[CreateTime]
            ,[UpdateTime]
            ,[IsValid]
            ,[IsDefault]) values 
        (
            'sa'
            ,'sa'
            ,'开发者权限'
            ,''
            ,getdate()
            ,getdate()
            ,1
            ,0
        )
    end

    --if (select count(*) from t_SYS_User where UserNo='LanteBex') < 1
    if (select count(*) from t_SYS_User where UserName='LanteBex') < 1
    begin
        -- 不存在用户LanteBex，新建
        insert into t_SYS_User (
            [UserNo]
            ,[UserName]
            ,[Password]
            ,[UserNickName]
            --,[UserGroupNo]
            ,[Notes]
            ,[CreateTime]
            ,[UpdateTime]
            ,[IsValid]
        ) values (
            'LanteBex'
            ,'LanteBex'
            ,'{0}'
            ,'LanteBex'
            --,'sa'
            ,'',getdate(),getdate(),1
        )
    end

    if (select count(*) from [t_SYS_UserGroupMapping] where UserName='LanteBex' and UserGroupNo='sa') < 1
    begin
        -- 不存在用户lantebex和开发者权限组 sa的对应关系，新建
        insert into t_SYS_UserGroupMapping (
        [UserName]
      ,[UserGroupNo]
      ,[CreateTime]
      ,[UpdateTime] ) values (
            'LanteBex','sa',getdate(),getdate()
        )
    end
", Mtd.md5("<ADMIN_PASSWORD>"));

                // The sa batch is only queued here; it is sent with the others at the
                // ExecuteSqlTran_1 call after the menu data has been loaded.
                arrSql.Add(strSql.ToString());

                strSql.Clear();
                // level-1, level-2 and level-3 follow the sa pattern: each gets a group, a user of
                // the same name and the mapping between them, with the same text passed to Mtd.md5
                // for all three.
                strSql.AppendFormat(@"
    if (select count(*) from t_SYS_UserGroup where UserGroupNo = 'level-1') < 1
    begin
        -- 不存在用户组level-1，新建level-1用户组
        insert into t_SYS_UserGroup (
            [UserGroupNo]
            ,[UserGroupName]
            ,[UserGroupNameText]
            ,[Notes]
            ,[CreateTime]
            ,[UpdateTime]
            ,[IsValid]
            ,[IsDefault]) values 
        (
            'level-1'
            ,'level-1'
            ,'level-1'
            ,''
            ,getdate()
            ,getdate()
            ,1
            ,0
        )
    end

    --if (select count(*) from t_SYS_User where UserNo='level-1') < 1
    if (select count(*) from t_SYS_User where UserName='level-1') < 1
    begin
        -- 不存在用户level-1，新建
        insert into t_SYS_User (
            [UserNo]
            ,[UserName]
            ,[Password]
            ,[UserNickName]
            --,[UserGroupNo]
            ,[Notes]
            ,[CreateTime]
            ,[UpdateTime]
            ,[IsValid]
        ) values (
            'level-1'
            ,'level-1'
            ,'{0}'
            ,'level-1'
            --,'level-1'
            ,'',getdate(),getdate(),1
        )
    end

    if (select count(*) from [t_SYS_UserGroupMapping] where UserName='level-1' and UserGroupNo='level-1') < 1
    begin
        -- 不存在用户level-1和权限组level-1的对应关系，新建
        insert into t_SYS_UserGroupMapping (
        [UserName]
      ,[UserGroupNo]
      ,[CreateTime]
      ,[UpdateTime] ) values (
            'level-1','level-1',getdate(),getdate()
        )
    end
", Mtd.md5("1234"));

                arrSql.Add(strSql.ToString());

                strSql.Clear();
                strSql.AppendFormat(@"
    if (select count(*) from t_SYS_UserGroup where UserGroupNo = 'level-2') < 1
    begin
        -- 不存在用户组level-2，新建level-2用户组
        insert into t_SYS_UserGroup (
            [UserGroupNo]
            ,[UserGroupName]
            ,[UserGroupNameText]
            ,[Notes]
            ,[CreateTime]
            ,[UpdateTime]
            ,[IsValid]
            ,[IsDefault]) values 
        (
            'level-2'
            ,'level-2'
            ,'level-2'
            ,''
            ,getdate()
            ,getdate()
            ,1
            ,0
        )
    end

    --if (select count(*) from t_SYS_User where UserNo='level-2') < 1
    if (select count(*) from t_SYS_User where UserName='level-2') < 1
    begin
        -- 不存在用户level-2，新建
        insert into t_SYS_User (
            [UserNo]
            ,[UserName]
            ,[Password]
            ,[UserNickName]
            --,[UserGroupNo]
            ,[Notes]
            ,[CreateTime]
            ,[UpdateTime]
            ,[IsValid]
        ) values (
            'level-2'
            ,'level-2'
            ,'{0}'
            ,'level-2'
            --,'level-2'
            ,'',getdate(),getdate(),1
        )
    end

    if (select count(*) from [t_SYS_UserGroupMapping] where UserName='level-2' and UserGroupNo='level-2') < 1
    begin
        -- 不存在用户level-1和权限组level-1的对应关系，新建
        insert into t_SYS_UserGroupMapping (
        [UserName]
      ,[UserGroupNo]
      ,[CreateTime]
      ,[UpdateTime] ) values (
            'level-2','level-2',getdate(),getdate()
        )
    end
", Mtd.md5("1234"));

                arrSql.Add(strSql.ToString());

                strSql.Clear();
                strSql.AppendFormat(@"
    if (select count(*) from t_SYS_UserGroup where UserGroupNo = 'level-3') < 1
    begin
        -- 不存在用户组level-3，新建level-3用户组
        insert into t_SYS_UserGroup (
            [UserGroupNo]
            ,[UserGroupName]
            ,[UserGroupNameText]
            ,[Notes]
            ,[CreateTime]
            ,[UpdateTime]
            ,[IsValid]
            ,[IsDefault]) values 
        (
            'level-3'
            ,'level-3'
            ,'level-3'
            ,''
            ,getdate()
            ,getdate()
            ,1
            ,0
        )
    end

    --if (select count(*) from t_SYS_User where UserNo='level-3') < 1
    if (select count(*) from t_SYS_User where UserName='level-3') < 1
    begin
        -- 不存在用户level-3，新建
        insert into t_SYS_User (
            [UserNo]
            ,[UserName]
            ,[Password]
            ,[UserNickName]
            --,[UserGroupNo]
            ,[Notes]
            ,[CreateTime]
            ,[UpdateTime]
            ,[IsValid]
        ) values (
            'level-3'
            ,'level-3'
            ,'{0}'
            ,'level-3'
            --,'level-3'
            ,'',getdate(),getdate(),1
        )
    end

    if (select count(*) from [t_SYS_UserGroupMapping] where UserName='level-3' and UserGroupNo='level-3') < 1
    begin
        -- 不存在用户level-1和权限组level-1的对应关系，新建
        insert into t_SYS_UserGroupMapping (
        [UserName]
      ,[UserGroupNo]
      ,[CreateTime]
      ,[UpdateTime] ) values (
            'level-3','level-3',getdate(),getdate()
        )
    end
", Mtd.md5("1234"));


                arrSql.Add(strSql.ToString());

                // With Mtd.UseXml set, the three definition tables come from XML files: each file
                // is written from built-in data when it is missing and read back otherwise.
                // Without it, the tables come from the database, but only into fields that are
                // still null.
                if (Mtd.UseXml)
                {
                    // 菜单文件
                    if (!File.Exists(Mtd.xmlFilePathMenu))
                    {
                        _CreateXmlFile(Mtd.xmlFilePathMenu);
                        // Built-in data is used only when the shared table is null or empty, so a
                        // table already filled earlier in the run is the one that gets written.
                        if (Mtd.dtMenu == null || Mtd.dtMenu.Rows.Count < 1)
                        {
                            _GenMenuData(ref Mtd.dtMenu);
                        }
                        // Writing replaces the bare file just created; if the table were empty,
                        // that bare Root file would remain.
                        _SaveDtToXml(Mtd.xmlFilePathMenu, Mtd.dtMenu);
                    }
                    else
                    {
                        // An existing file always overrides whatever Mtd.dtMenu already held,
                        // because _ReadXmlToDt replaces the table.
                        _ReadXmlToDt(Mtd.xmlFilePathMenu, ref Mtd.dtMenu);
                    }

                    // 权限文件
                    if (!File.Exists(Mtd.xmlFilePathAuthority))
                    {
                        _CreateXmlFile(Mtd.xmlFilePathAuthority);
                        if (Mtd.dtAuthority == null || Mtd.dtAuthority.Rows.Count < 1)
                        {
                            _GenAuthData(ref Mtd.dtAuthority);
                        }
                        _SaveDtToXml(Mtd.xmlFilePathAuthority, Mtd.dtAuthority);
                    }
                    else
                    {
                        _ReadXmlToDt(Mtd.xmlFilePathAuthority, ref Mtd.dtAuthority);
                    }

                    // 菜单和权限关系文件
                    if (!File.Exists(Mtd.xmlFilePathMenuAuth))
                    {
                        _CreateXmlFile(Mtd.xmlFilePathMenuAuth);
                        if (Mtd.dtMenuAuth == null || Mtd.dtMenuAuth.Rows.Count < 1)
                        {
                            _GenMenuAuthData(ref Mtd.dtMenuAuth);
                        }
                        _SaveDtToXml(Mtd.xmlFilePathMenuAuth, Mtd.dtMenuAuth);
                    }
                    else
                    {
                        _ReadXmlToDt(Mtd.xmlFilePathMenuAuth, ref Mtd.dtMenuAuth);
                    }                  
                }
                else
                {
                    // Fields that are already set, even to empty tables, are kept; only null
                    // fields are loaded.
                    if (Mtd.dtMenu == null)
                    {
                        _GetMenuData(ref Mtd.dtMenu);
                    }
                    if (Mtd.dtAuthority == null)
                    {
                        _GetAuthData(ref Mtd.dtAuthority);
                    }
                    if (Mtd.dtMenuAuth == null)
                    {
                        _GetMenuAuthData(ref Mtd.dtMenuAuth);
                    }
                }

                string strAuthSql;

                #region 建立默认权限组的权限
                // GetDefaultGroup runs here before the seed batches are sent, so it sees only
                // groups that existed before this run. When none is flagged IsDefault, a group
                // named default with IsDefault = 1 is queued together with its authority rows.
                if (string.IsNullOrWhiteSpace(GetDefaultGroup()))
                {
                    strSql.Clear();
                    strSql.AppendLine(@"
    insert into t_SYS_UserGroup (
        [UserGroupNo]
      ,[UserGroupName]
      ,[UserGroupNameText]
      ,[Notes]
      ,[CreateTime]
      ,[UpdateTime]
      ,[IsValid]
      ,[IsDefault]) values 
    (
        'default'
      ,'default'
      ,'默认用户组'
      ,'未登录的默认权限'
      ,getdate()
      ,getdate()
      ,1
      ,1
    )
");
                    arrSql.Add(strSql.ToString());

                    string strAuthSqlDefault = "";
                    // The default group receives only links whose AllRoleDefaultHave equals 0, the
                    // narrowest of the five filters.
                    DataRow[] drs = Mtd.dtMenuAuth.Select("AllRoleDefaultHave = 0 ");
                    foreach (DataRow dr in drs)
                    {
                        // A blank AuthNo means a grant on the menu alone, inserted with a null
                        // AuthNo and no ParentAuthNo. Otherwise AuthNo and ParentAuthNo are
                        // inserted as quoted literals; e.g. the link M007, D with parent A becomes
                        // the values default, M007, D, A, 0. AuthType is 0 in both forms.
                        if (string.IsNullOrWhiteSpace(dr["AuthNo"].ToString()))
                        {
                            strAuthSqlDefault +=
                                string.Format(@"
                         insert into [t_SYS_UserGroupAuthority] ([UserGroupNo],[MenuNo],[AuthNo],[AuthType] ) 
                         values ( 'default','{0}',null,0 )", _SqlText(dr["MenuNo"].ToString()));
                        }
                        else
                        {
                            strAuthSqlDefault +=
                                string.Format(@"
                         insert into [t_SYS_UserGroupAuthority] ([UserGroupNo],[MenuNo],[AuthNo],ParentAuthNo,[AuthType] ) 
                         values ( 'default','{0}','{1}','{2}',0 )", _SqlText(dr["MenuNo"].ToString()), _SqlText(dr["AuthNo"].ToString()), _SqlText(dr["ParentAuthNo"].ToString()));
                        }
                    }

                    // All default-group inserts are queued as one batch string; when no link
                    // matches, that string is empty.
                    arrSql.Add(strAuthSqlDefault);
                }
                #endregion

                // Sends the repeated creation batch, the four seed batches and, if queued, the
                // default group. The seeded users must exist before the next stage, because the sa
                // per-user rows copy every UserName found in t_SYS_User.
                new DB().ExecuteSqlTran_1(arrSql);

                #region 建立管理员账户对应权限组的权限

                // Clearing here makes the next call send only the authority batches built below.
                arrSql.Clear();
                strAuthSql = "";
                if (!hasSa)
                {
                    // Runs only when sa was absent before this run. sa takes every link with
                    // AllRoleDefaultHave of 0 or more, the widest set; links at -1 reach no group
                    // at all.
                    DataRow[] drs = Mtd.dtMenuAuth.Select("AllRoleDefaultHave >= 0");
                    foreach (DataRow dr in drs)
                    {
                        if (string.IsNullOrWhiteSpace(dr["AuthNo"].ToString()))
                        {
                            strAuthSql +=
                                string.Format(@"
                         insert into [t_SYS_UserGroupAuthority] ([UserGroupNo],[MenuNo],[AuthNo],[AuthType] ) 
                         values ( 'sa','{0}',null,0 )", _SqlText(dr["MenuNo"].ToString()));
                        }
                        else
                        {
                            strAuthSql +=
                                string.Format(@"
                         insert into [t_SYS_UserGroupAuthority] ([UserGroupNo],[MenuNo],[AuthNo],ParentAuthNo,[AuthType] ) 
                         values ( 'sa','{0}','{1}','{2}',0 )", _SqlText(dr["MenuNo"].ToString()), _SqlText(dr["AuthNo"].ToString()), _SqlText(dr["ParentAuthNo"].ToString()));
                        }
                    }

                    arrSql.Add(strAuthSql);

                    #region 创建特殊权限组


                    strSql.Clear();

                    // For each user in t_SYS_User, including the four seeded above, sa gets one
                    // AuthType 1 row under menu M038 and another under M039, with the UserName
                    // stored in AuthNo. Users created after this run are not covered here.
                    strSql.AppendLine(@"
    insert into [t_SYS_UserGroupAuthority] (
        [UserGroupNo]
      ,[MenuNo]
      ,[AuthNo]
      ,[AuthType] ) select 'sa','M038',UserName,1 from t_SYS_User 
");

                    strSql.AppendLine(@"
insert into [t_SYS_UserGroupAuthority] (
        [UserGroupNo]
      ,[MenuNo]
      ,[AuthNo]
      ,[AuthType] ) select 'sa','M039',UserName,1 from t_SYS_User
");

                    arrSql.Add(strSql.ToString());
                    #endregion
                }
                #endregion


                #region level1
                // The level groups take nested ranges of AllRoleDefaultHave: level-1 gets 0 to 1,
                // level-2 gets 0 to 2, level-3 gets 0 to 3. For example, a link at 2 goes to sa,
                // level-2 and level-3 but not to level-1 or default, while a link at 0 goes to all
                // five groups.
                if (!hasl1)
                {
                    strSql.Clear();
                    strAuthSql = "";
                    DataRow[] drs = Mtd.dtMenuAuth.Select("AllRoleDefaultHave >= 0 and AllRoleDefaultHave <= 1 ");
                    foreach (DataRow dr in drs)
                    {
                        if (string.IsNullOrWhiteSpace(dr["AuthNo"].ToString()))
                        {
                            strAuthSql +=
                                string.Format(@"
                         insert into [t_SYS_UserGroupAuthority] ([UserGroupNo],[MenuNo],[AuthNo],[AuthType] ) 
                         values ( 'level-1','{0}',null,0 )", _SqlText(dr["MenuNo"].ToString()));
                        }
                        else
                        {
                            strAuthSql +=
                                string.Format(@"
                         insert into [t_SYS_UserGroupAuthority] ([UserGroupNo],[MenuNo],[AuthNo],ParentAuthNo,[AuthType] ) 
                         values ( 'level-1','{0}','{1}','{2}',0 )", _SqlText(dr["MenuNo"].ToString()), _SqlText(dr["AuthNo"].ToString()), _SqlText(dr["ParentAuthNo"].ToString()));
                        }
                    }

                    // Each group's inserts are queued as one batch string built the same way as
                    // for sa and default.
                    arrSql.Add(strAuthSql);
                }
                #endregion

                #region level2
                if (!hasl2)
                {

                    strSql.Clear();
                    strAuthSql = "";
                    DataRow[] drs = Mtd.dtMenuAuth.Select("AllRoleDefaultHave >= 0 and AllRoleDefaultHave <= 2 ");
                    foreach (DataRow dr in drs)
                    {
                        if (string.IsNullOrWhiteSpace(dr["AuthNo"].ToString()))
                        {
                            strAuthSql +=
                                string.Format(@"
                         insert into [t_SYS_UserGroupAuthority] ([UserGroupNo],[MenuNo],[AuthNo],[AuthType] ) 
                         values ( 'level-2','{0}',null,0 )", _SqlText(dr["MenuNo"].ToString()));
                        }
                        else
                        {
                            strAuthSql +=
                                string.Format(@"
                         insert into [t_SYS_UserGroupAuthority] ([UserGroupNo],[MenuNo],[AuthNo],ParentAuthNo,[AuthType] ) 
                         values ( 'level-2','{0}','{1}','{2}',0 )", _SqlText(dr["MenuNo"].ToString()), _SqlText(dr["AuthNo"].ToString()), _SqlText(dr["ParentAuthNo"].ToString()));
                        }
                    }

                    arrSql.Add(strAuthSql);
                }
                #endregion

                #region level3
                if (!hasl3)
                {
                    strAuthSql = "";
                    strSql.Clear();
                    DataRow[] drs = Mtd.dtMenuAuth.Select("AllRoleDefaultHave >= 0 and AllRoleDefaultHave <= 3 ");
                    foreach (DataRow dr in drs)
                    {
                        if (string.IsNullOrWhiteSpace(dr["AuthNo"].ToString()))
                        {
                            strAuthSql +=
                                string.Format(@"
                         insert into [t_SYS_UserGroupAuthority] ([UserGroupNo],[MenuNo],[AuthNo],[AuthType] ) 
                         values ( 'level-3','{0}',null,0 )", _SqlText(dr["MenuNo"].ToString()));
                        }
                        else
                        {
                            strAuthSql +=
                                string.Format(@"
                         insert into [t_SYS_UserGroupAuthority] ([UserGroupNo],[MenuNo],[AuthNo],ParentAuthNo,[AuthType] ) 
                         values ( 'level-3','{0}','{1}','{2}',0 )", _SqlText(dr["MenuNo"].ToString()), _SqlText(dr["AuthNo"].ToString()), _SqlText(dr["ParentAuthNo"].ToString()));
                        }
                    }

                    arrSql.Add(strAuthSql);
                }
                #endregion

                // Sends the authority batches of groups created in this run; when every group
                // already existed before the run, arrSql is empty at this point.
                new DB().ExecuteSqlTran_1(arrSql);
                if (string.IsNullOrWhiteSpace(Mtd.UserGroupNo))
                {
                    // A blank group number falls back to the default group, which now includes the
                    // one inserted above if none had existed.
                    Mtd.UserGroupNo = GetDefaultGroup();
                }
                #endregion
            }
        }

        /// <summary>
        /// 生成菜单的xml语言包
        /// </summary>

        private void _MultiLanguageGenXml()
        {
            // Builds a word table with four rows per menu, keyed by the trimmed MenuNo, and hands
            // it to _WriteDtToXmlMultiWordBank for the file named by Mtd.filePathWordBankMenuAuth.
            // Mtd.dtMenu must be non-null before the call.
            D_WordBank_XML oMultiLag = new D_WordBank_XML();
            string filePath = Mtd.filePathWordBankMenuAuth;

            DataTable dtWordMenu = new DataTable();
            dtWordMenu.Columns.Add("WordCode");
            dtWordMenu.Columns.Add("LanguageCode");
            dtWordMenu.Columns.Add("LanguageText");
            foreach (DataRow dr in Mtd.dtMenu.Rows)
            {
                // Only the zh-TW row is converted; the en-US and id-ID rows copy the simplified
                // text as it is, so menu M006 has the same text under zh-CN, en-US and id-ID.
                dtWordMenu.Rows.Add(new object[] { dr["MenuNo"].ToString().Trim(), "zh-CN", dr["MenuText"].ToString().Trim() });
                dtWordMenu.Rows.Add(new object[] { dr["MenuNo"].ToString().Trim(), "zh-TW", StringConvertToTraditional(dr["MenuText"].ToString().Trim()) });
                dtWordMenu.Rows.Add(new object[] { dr["MenuNo"].ToString().Trim(), "en-US", dr["MenuText"].ToString().Trim() });
                dtWordMenu.Rows.Add(new object[] { dr["MenuNo"].ToString().Trim(), "id-ID", dr["MenuText"].ToString().Trim() });
            }

            oMultiLag._WriteDtToXmlMultiWordBank(filePath,dtWordMenu);
        }

        /// <summary>
        /// string类型简体转换为繁体
        /// </summary>
        /// <param name="pStr">简体字符串</param>
        /// <returns>繁体字符串</returns>
        public string StringConvertToTraditional(string pStr)
        {
            try
            {
                string strResult = string.Empty;
                // Passes the text to the Visual Basic StrConv conversion to traditional Chinese
                // with locale ID 0; any exception from StrConv reaches the caller unchanged.
                strResult = Microsoft.VisualBasic.Strings.StrConv(pStr, Microsoft.VisualBasic.VbStrConv.TraditionalChinese, 0);
                return strResult;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// string类型繁体转换为简体
        /// </summary>
        /// <param name="pStr">繁体字符串</param>
        /// <returns>简体字符串</returns>
        public string StringConvertToSimplified(string pStr)
        {
            try
            {
                string strResult = string.Empty;
                // Mirrors StringConvertToTraditional in the other direction, converting to
                // simplified Chinese with the same locale ID 0.
                strResult =
                    Microsoft.VisualBasic.Strings.StrConv(pStr, Microsoft.VisualBasic.VbStrConv.SimplifiedChinese, 0);
                return strResult;
            }
            catch
            {
                throw;
            }
        }
    }
}
