/*
 * Reads and writes menu definitions and the links between menus and authorities, choosing for
 * every operation between tables cached on Common.Mtd and SQL against t_SYS_Menu and its related
 * tables through one shared db helper. When Common.Mtd.UseXml is set, reads come from
 * Common.Mtd.dtMenu, dtMenuAuth and dtAuthority, so those tables must be loaded before any call,
 * and writes save the whole menu or menu-authority table through _SaveDtToXml. GetMenuName
 * produces the next menu number, which AddMenus stores from the model's MenuName. GetTreeMenu
 * returns all valid menus, while GetTreeMenuByAuth returns only those granted to the current
 * user's groups. Every value placed into SQL text goes through _SqlText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;

namespace UserAuthority.DAL
{
    /// <summary>
    /// Each method wraps its work in a try/catch that rethrows unchanged, so callers get the
    /// original exception with its stack trace and no handling happens here.
    /// </summary>
    public class D_Menu : D_Common
    {
        #region SaveMenus 保存菜单
        /// <summary>
        /// 保存菜单
        /// </summary>
        public void SaveMenus(DataTable dt, DataGridView dgv)
        {
            try
            {
                if (Common.Mtd.UseXml)
                {
                    // The table is saved before it is copied into the cache, so a failed save
                    // leaves Common.Mtd.dtMenu as it was.
                    _SaveDtToXml(Common.Mtd.xmlFilePathMenu, dt);
                    // Copy gives the cache its own rows, so later edits to dt do not reach the
                    // table that the other XML-mode methods read.
                    Common.Mtd.dtMenu = dt.Copy();
                }
                else
                {
                    // The select matches no rows, so it only supplies t_SYS_Menu's columns to
                    // SaveDgvChg along with the changed table and the grid.
                    db.SaveDgvChg("select * from t_SYS_Menu where 1=0", dt, dgv);
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region GetMenus 获取菜单
        /// <summary>
        /// 获取菜单
        /// </summary>
        /// <returns></returns>
        public DataTable GetMenus()
        {
            try
            {
                if (Common.Mtd.UseXml)
                {
                    // Returns the cached table itself rather than a copy, so a caller that edits
                    // it edits the cache; no ordering is applied here, unlike the SQL branch's
                    // order by Sort.
                    return Common.Mtd.dtMenu;
                }
                StringBuilder strSql = new StringBuilder();
                strSql.Append(@"
select [MenuNo]
      ,[ParentMenuNo]
      ,[MenuName]
      ,[MenuText]
      ,[MenuType]
      ,[TargetForm]
      ,[TargetFormParameter]
      ,[ClickEventParameter]
      ,[Sort]
      ,[CreateTime]
      ,[UpdateTime]
      ,[IsValid] from t_SYS_Menu order by Sort");

                return db.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region GetMenuName 获取菜单名称
        /// <summary>
        /// 获取菜单名称
        /// </summary>
        /// <returns></returns>
        public string GetMenuName()
        {
            try
            {
                if (Common.Mtd.UseXml)
                {
                    if (Common.Mtd.dtMenu == null || Common.Mtd.dtMenu.Rows.Count < 1)
                        return "M001";
                    DataView dv = new DataView(Common.Mtd.dtMenu);
                    // The sort compares strings, which matches numeric order only while every
                    // MenuNo has the same width, as an M followed by three digits does.
                    dv.Sort = "MenuNo desc";
                    DataTable dt = dv.ToTable();
                    // Drops the leading character, parses the rest and adds one: a top MenuNo of
                    // "M007" gives 7, then 8, then "M008". A result above 999 prints all its
                    // digits, so "M999" is followed by "M1000". A suffix that is not a number
                    // throws FormatException.
                    return "M" + (int.Parse(dt.Rows[0]["MenuNo"].ToString().Trim().Substring(1)) + 1).ToString("000");
                }
                // Reads the last three characters of the largest MenuNo and adds one, so "M041"
                // gives "M042". On an empty table MAX is NULL, and numbering starts at M001.
                object maxNo = db.ExecuteScalar("select 'M'+RIGHT('000'+ CAST(CAST(RIGHT(CAST(MAX(MenuNo) AS varchar),3) AS int)+1 AS varchar),3) from t_SYS_Menu");
                return maxNo == null || maxNo == DBNull.Value ? "M001" : maxNo.ToString();
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region AddMenus 增加菜单
        /// <summary>
        /// 增加菜单
        /// </summary>
        /// <param name="pMm"></param>
        public void AddMenus(Model.MenuModel pMm)
        {
            try
            {
                if (Common.Mtd.UseXml)
                {
                    // Columns are filled by position, so these values must follow dtMenu's column
                    // order. In both branches the model's MenuName is stored as the menu number
                    // and FatherID as the parent, and IsValid is set to true. dtMenu must already
                    // be loaded, or this line throws.
                    Common.Mtd.dtMenu.Rows.Add(pMm.MenuName, pMm.FatherID, pMm.MenuText, pMm.MenuType, pMm.TargetForm,
                        pMm.TargetFormParameter, pMm.ClickEventParameter, pMm.SortNo, true);
                    _SaveDtToXml(Common.Mtd.xmlFilePathMenu, Common.Mtd.dtMenu);
                }
                else
                {
                    StringBuilder strSql = new StringBuilder();
                    // Every value is quoted, including Sort and MenuType, IsValid is fixed at 1,
                    // and the placeholders follow the column list, so {7} is MenuType.
                    strSql.AppendFormat(@"
INSERT INTO t_SYS_Menu(ParentMenuNo,MenuNo,MenuText,TargetForm,Sort,IsValid,TargetFormParameter,ClickEventParameter,MenuType) 
        VALUES( '{0}','{1}','{2}','{3}','{4}',1,'{5}','{6}','{7}' )
", _SqlText(pMm.FatherID), _SqlText(pMm.MenuName), _SqlText(pMm.MenuText), _SqlText(pMm.TargetForm), _SqlText(pMm.SortNo),
                        _SqlText(pMm.TargetFormParameter), _SqlText(pMm.ClickEventParameter), _SqlText(pMm.MenuType));
                    db.ExecuteNonQuery(strSql.ToString());
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region GetFormAuth 获取功能权限
        /// <summary>
        /// 获取功能权限
        /// </summary>
        /// <param name="MenuNo"></param>
        /// <returns></returns>
        public DataTable GetFormAuth(string MenuNo)
        {
            try
            {
                if (Common.Mtd.UseXml)
                {
                    // Inner joins keep only links whose AuthNo also exists in dtAuthority, links
                    // with a blank AuthNo are dropped, and rows are sorted by AuthNo as text.
                    var query = (from m in Common.Mtd.dtMenu.AsEnumerable()
                         join ma in Common.Mtd.dtMenuAuth.AsEnumerable() on m.Field<string>("MenuNo") equals ma.Field<string>("MenuNo")
                         join a in Common.Mtd.dtAuthority.AsEnumerable() on ma.Field<string>("AuthNo") equals a.Field<string>("AuthNo")
                         where (m.Field<string>("MenuNo") == MenuNo) && (!string.IsNullOrWhiteSpace(ma.Field<string>("AuthNo")))
                         orderby a.Field<string>("AuthNo")
                         select new
                         {
                             AuthNo = ma.Field<string>("AuthNo"),
                             Notes = a.Field<string>("Notes"),
                             AuthType = a.Field<string>("AuthType")
                         }).ToList();
                    // The result is built by hand with the same three column names that the SQL
                    // branch returns; columns added by name only are of type string.
                    DataTable dt = new DataTable();
                    dt.Columns.Add("AuthNo");
                    dt.Columns.Add("Notes");
                    dt.Columns.Add("AuthType");
                    query.ForEach(q =>
                    {
                        dt.Rows.Add(q.AuthNo, q.Notes, q.AuthType);
                    });
                    return dt;
                }
                // The left joins combined with the AuthNo not null test keep every link of the
                // menu, so a link with no matching authority row still appears, with null Notes
                // and AuthType.
                return db.ExecuteDataTable(string.Format(@"select t2.AuthNo , t3.Notes,t3.AuthType from t_SYS_Menu t1 
 left join t_SYS_MenuAuthority t2 on t1.MenuNo=t2.MenuNo 
 left join t_SYS_UserAuthority t3 on t2.AuthNo=t3.AuthNo 
 where t1.MenuNo='{0}' and t2.AuthNo is not null
 order by t3.AuthNo", _SqlText(MenuNo)));
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region GetTreeMenu 获取树型的菜单
        /// <summary>
        /// 获取树型的菜单
        /// </summary>
        /// <returns></returns>
        public DataTable GetTreeMenu()
        {
            try
            {
                if (Common.Mtd.UseXml)
                {
                    // Keeps valid rows whose MenuType is not 3, sorted by MenuNo; ToTable builds a
                    // new table, so changes to the result do not touch the cache.
                    DataView dv = new DataView(Common.Mtd.dtMenu, "IsValid = true and MenuType <> 3", "MenuNo", DataViewRowState.CurrentRows);
                    return dv.ToTable();
                }
                return db.ExecuteDataTable(@"
     select * from t_SYS_Menu where IsValid=1 and MenuType != 3
    order by MenuNo
                    ");

            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region GetTreeMenuByAuth 根据用户组权限获取树型的菜单
        /// <summary>
        /// 根据用户组权限获取树型的菜单
        /// </summary>
        /// <returns></returns>
        public DataTable GetTreeMenuByAuth(string pMenuNo)
        {
            try
            {
                if (Common.Mtd.UseXml)
                {
                    // Even in XML mode, the granted menu numbers come from the database. These are
                    // the type 3 authority rows for pMenuNo held by any group the current user
                    // belongs to. The test on B.IsValid also drops mappings whose group row is
                    // missing.
                    DataTable dt = db.ExecuteDataTable(string.Format(@"
    select AuthNo from t_SYS_UserGroupAuthority where UserGroupNo in (
        select A.UserGroupNo from t_SYS_UserGroupMapping A
          left join t_SYS_UserGroup B
          on A.UserGroupNo = B.UserGroupNo
          where A.UserName='{0}' and B.IsValid=1
) and AuthType=3 and MenuNo='{1}'
", _SqlText(Common.Mtd.UserName), _SqlText(pMenuNo)));
                    DataTable dtWordBank = Common.Mtd.dtMultiLanguageWordBankMenuAuth;
                    // When no word bank is cached, it is read from its file into dtWordBank before
                    // the join.
                    if (dtWordBank == null)
                    {
                        new D_WordBank_XML()._ReadXmlToDtMultiWordBank(Common.Mtd.filePathWordBankMenuAuth, ref dtWordBank);
                    }
                    // All joins are inner and trim both keys. A granted menu therefore appears
                    // only if it exists in dtMenu, is valid and has a word-bank entry in
                    // Common.Mtd.Language, and that entry's LanguageText replaces MenuText. A menu
                    // granted by two of the user's groups appears twice.
                    var query = (from uga in dt.AsEnumerable()
                                 join m in Common.Mtd.dtMenu.AsEnumerable() on uga.Field<string>("AuthNo").Trim() equals m.Field<string>("MenuNo").Trim()
                                 join w in dtWordBank.AsEnumerable() on m.Field<string>("MenuNo").Trim() equals w.Field<string>("WordCode").Trim()
                                 where m.Field<bool>("IsValid") && w.Field<string>("LanguageCode").Trim() == Common.Mtd.Language
                                 select new
                                 {
                                     MenuNo = m.Field<string>("MenuNo"),
                                     ParentMenuNo = m.Field<string>("ParentMenuNo"),
                                     MenuText = w.Field<string>("LanguageText"),
                                     MenuType = m.Field<string>("MenuType"),
                                     TargetForm = m.Field<string>("TargetForm"),
                                     TargetFormParameter = m.Field<string>("TargetFormParameter"),
                                     ClickEventParameter = m.Field<string>("ClickEventParameter"),
                                     Sort = m.Field<string>("Sort"),
                                     IsValid = m.Field<bool>("IsValid")
                                 }
                                 ).ToList();
                    // Clone copies dtMenu's columns without its rows, and the values below are
                    // added by position, so their order must match those columns.
                    DataTable dtResult = Common.Mtd.dtMenu.Clone();
                    query.ForEach(q =>
                    {
                        dtResult.Rows.Add(q.MenuNo, q.ParentMenuNo, q.MenuText, q.MenuType, q.TargetForm,
                            q.TargetFormParameter, q.ClickEventParameter, q.Sort, q.IsValid);
                    });
                    return dtResult;
                }
                // The SQL branch returns the menu columns untranslated; the t2.IsValid test also
                // removes grants whose menu row is missing from the left join.
                return db.ExecuteDataTable(string.Format(@"
select t2.* from t_SYS_UserGroupAuthority t1
	  left join t_SYS_Menu t2 on t1.AuthNo=t2.MenuNo
	  where t1.UserGroupNo in (
        select A.UserGroupNo from t_SYS_UserGroupMapping A
          left join t_SYS_UserGroup B
          on A.UserGroupNo = B.UserGroupNo
          where A.UserName='{0}' and B.IsValid=1
) and t1.AuthType=3 and t1.MenuNo='{1}' and t2.IsValid=1
", _SqlText(Common.Mtd.UserName), _SqlText(pMenuNo)));
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region UpdateMenuAuth 更新菜单权限
        /// <summary>
        /// 更新菜单权限
        /// </summary>
        /// <param name="pMenuNo"></param>
        /// <param name="pAuthNo"></param>
        /// <param name="pAuthType"></param>
        /// <param name="type"></param>
        public void UpdateMenuAuth(string pMenuNo, string pAuthNo, string pAuthType, int type = 1)
        {
            try
            {
                if (Common.Mtd.UseXml)
                {
                    DataTable dtAuth = Common.Mtd.dtMenuAuth;
                    // type 1 adds a link and type 2 removes matching ones; any other value changes
                    // nothing, although the XML branch still saves the table.
                    if (type == 1)
                    {
                        // No check for an identical existing row is made, so repeating the call
                        // adds a duplicate link.
                        Common.Mtd.dtMenuAuth.Rows.Add(pMenuNo, pAuthNo, pAuthType);
                    }
                    else if (type == 2)
                    {
                        List<int> index = new List<int>();
                        for (int i = 0; i < dtAuth.Rows.Count; i++)
                        {
                            // MenuNo and AuthNo are trimmed on both sides, but pAuthType is
                            // compared exactly as given.
                            if (dtAuth.Rows[i]["MenuNo"].ToString().Trim() == pMenuNo.Trim()
                                && dtAuth.Rows[i]["AuthNo"].ToString().Trim() == pAuthNo.Trim()
                                && dtAuth.Rows[i]["AuthType"].ToString().Trim() == pAuthType)
                            {
                                index.Add(i);
                            }
                        }
                        // Indexes are removed from the highest down, so each removal leaves the
                        // smaller indexes pointing at their rows: with matches at 2 and 5, row 5
                        // goes first and row 2 is still row 2.
                        for (int j = index.Count - 1; j >= 0; j--)
                        {
                            dtAuth.Rows.RemoveAt(index[j]);
                        }
                    }
                    // The whole menu-authority table is saved after either change.
                    _SaveDtToXml(Common.Mtd.xmlFilePathMenuAuth, Common.Mtd.dtMenuAuth);
                    return;
                }
                StringBuilder strSql = new StringBuilder();
                if (type == 1)
                {
                    // CreateTime is set by the server through getdate().
                    strSql.AppendFormat(@"
 insert into t_SYS_MenuAuthority (MenuNo,AuthNo,AuthType,CreateTime) values 
 ('{0}','{1}','{2}',getdate())
", _SqlText(pMenuNo), _SqlText(pAuthNo), _SqlText(pAuthType));
                    db.ExecuteNonQuery(strSql.ToString());
                }
                else if (type == 2)
                {
                    // Deletes every row that matches all three values.
                    strSql.AppendFormat(@"
 delete from t_SYS_MenuAuthority where MenuNo = '{0}' and AuthNo='{1}' and AuthType='{2}'
", _SqlText(pMenuNo), _SqlText(pAuthNo), _SqlText(pAuthType));
                    db.ExecuteNonQuery(strSql.ToString());
                }

            }
            catch
            {
                throw;
            }
        }
        #endregion

        private static string _SqlText(object value)
        {
            // Null becomes an empty string, and each single quote is doubled so the value stays
            // inside a quoted SQL literal: it's becomes it''s.
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// One DB instance serves every call on this object, including the query in the XML branch
        /// of GetTreeMenuByAuth.
        /// </summary>
        dbHelper.DB db = new dbHelper.DB();
    }
}
