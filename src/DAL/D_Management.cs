/*
 * Reads and changes user-group permission data: which menus and authorities each group holds, the
 * authority catalogue, and the list of valid user groups. Every method builds SQL text by
 * formatting values into string literals after passing them through SqlText, then hands that text
 * to the shared DB instance. Several reads branch on Mtd.UseXml: when it is set, the authority
 * catalogue comes from the in-memory Mtd.dtAuthority (and menu links from Mtd.dtMenuAuth) instead
 * of t_SYS_UserAuthority, and results are rebuilt into clones of that table. Writes take a type
 * code, 1 to insert and 2 to delete, and any other value does nothing. Each try block only
 * rethrows, so errors reach the caller unchanged.
 */
using System;
using System.Linq;
using System.Text;
using UserAuthority.dbHelper;
using System.Data;
using UserAuthority.Common;

namespace UserAuthority.DAL
{
    public class D_Management:D_Common
    {
        /// <summary>
        /// One DB instance per D_Management object, shared by all its queries.
        /// </summary>
        private DB db = new DB();

        private static string SqlText(string pValue)
        {
            // Doubles each single quote so a value stays inside the '...' literal it is formatted
            // into, e.g. a'b becomes a''b. A null passes through as null, and string.Format then
            // writes it as an empty string.
            return pValue == null ? null : pValue.Replace("'", "''");
        }

        /// <summary>
        /// 获取权限配置
        /// </summary>
        /// <param name="pGroupNo"></param>
        /// <returns></returns>
        public DataTable GetAuthority(string pGroupNo="")
        {
            try
            {
                StringBuilder strSQL = new StringBuilder();
                string whereCurr = "";
                // A blank, whitespace or omitted group number leaves the where clause empty, so
                // every group's rows come back. A value of G01 yields where t2.UserGroupNo =
                // 'G01'.
                if (!string.IsNullOrWhiteSpace(pGroupNo))
                {
                    whereCurr += string.Format("where t2.UserGroupNo = '{0}'", SqlText(pGroupNo));
                }
                strSQL.AppendFormat(@"
 select t2.[UserGroupNo]
      ,t2.[MenuNo]
      ,t2.[AuthNo]
      ,t2.[Notes]
      ,t2.[CreateTime]
	  from [t_SYS_UserGroupAuthority] t2
	  {0}
    order by t2.MenuNo
                ", whereCurr);
                return db.ExecuteDataTable(strSQL.ToString());
            }
            catch
            {
                throw;
            }
        }
        //获取全部权限
        public DataTable GetAuthAll()
        {
            try
            {
                // XML mode sorts a view over Mtd.dtAuthority and copies it out with ToTable, so
                // the caller gets a new table rather than the shared one.
                if (Mtd.UseXml)
                {
                    var dv = new DataView(Mtd.dtAuthority);
                    dv.Sort = "AuthNo";
                    return dv.ToTable();
                }
                else
                {
                    StringBuilder strSQL = new StringBuilder();
                    strSQL.Append(@"
 select * from t_SYS_UserAuthority
 order by AuthNo
                ");
                    return db.ExecuteDataTable(strSQL.ToString());
                }
            }
            catch
            {
                throw;
            }
        }
        public bool CheckIfExistAuthNo(string pAuthNo)
        {
            try
            {
                
                if (Mtd.UseXml)
                {
                    var dv = new DataView(Mtd.dtAuthority);
                    // Only this branch trims pAuthNo, and a null pAuthNo throws here at Trim.
                    dv.RowFilter = "AuthNo = '" + SqlText(pAuthNo.Trim())+"'";
                    var dt = dv.ToTable();
                    if (dt == null || dt.Rows.Count <1)
                    {
                        return false;
                    }
                }
                else
                {
                    StringBuilder strSQL = new StringBuilder();
                    // The SQL branch matches the value untrimmed, and a null pAuthNo becomes
                    // AuthNo=''.
                    strSQL.AppendFormat("select AuthNo from t_SYS_UserAuthority where AuthNo='{0}'",SqlText(pAuthNo));
                    DataTable dt = db.ExecuteDataTable(strSQL.ToString());
                    if (dt == null || dt.Rows.Count < 1)
                    {
                        return false;
                    }
                }
                // Reached only when the chosen branch found at least one row.
                return true;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取菜单未配置权限
        /// </summary>
        /// <param name="pMenuNo"></param>
        /// <returns></returns>
        public DataTable GetAuthNotMenu(string pMenuNo)
        {
            try
            {
                if (Mtd.UseXml)
                {
                    // An empty or blank menu number returns the whole catalogue ordered by
                    // AuthType then AuthNo. A null menu number throws at Trim.
                    if (pMenuNo.Trim() == "")
                    {
                        var dv = new DataView(Mtd.dtAuthority);
                        dv.Sort = "AuthType,AuthNo";
                        return dv.ToTable();
                    }
                    else
                    {
                        // Joins menu links to the catalogue on trimmed AuthNo and keeps the given
                        // menu's links whose AuthType matches the catalogue entry. It orders by
                        // AuthType descending then AuthNo. The SQL branch below uses a left join
                        // without the AuthType match and orders AuthType ascending.
                        var v = from ma in Mtd.dtMenuAuth.AsEnumerable()
                                 join a in Mtd.dtAuthority.AsEnumerable()
                                 on ma.Field<string>("AuthNo").Trim() equals a.Field<string>("AuthNo").Trim()
                                 where ma.Field<string>("MenuNo").Trim() == pMenuNo.Trim() &&
                                        ma.Field<string>("AuthType").Trim() == a.Field<string>("AuthType").Trim()
                                 orderby ma.Field<string>("AuthType") descending,ma.Field<string>("AuthNo")
                                 select new
                                 {
                                     AuthNo = ma.Field<string>("AuthNo"),
                                     Notes  = a.Field<string>("Notes"),
                                     AuthType = a.Field<string>("AuthType")
                                 };
                        // Clone copies only the schema, and Rows.Add fills columns by position.
                        // The columns of dtAuthority must therefore begin AuthNo, Notes, AuthType,
                        // and any further columns get their defaults.
                        var dt = Mtd.dtAuthority.Clone();
                        v.ToList().ForEach(q =>
                        {
                            dt.Rows.Add(q.AuthNo, q.Notes, q.AuthType);
                        });
                        return dt;
                    }
                }
                else
                {
                    StringBuilder strSQL = new StringBuilder();
                    if (pMenuNo.Trim() == "")
                    {
                        strSQL.AppendLine(@"
    select  * from t_SYS_UserAuthority
    order by AuthType,AuthNo
");
                    }
                    else
                    {
                        // The left join keeps menu links that have no catalogue entry, and their
                        // Notes and AuthType come back null.
                        strSQL.AppendFormat(@"
 select  t1.AuthNo,t2.Notes,t2.AuthType from t_SYS_MenuAuthority t1
 left join t_SYS_UserAuthority t2 on t1.AuthNo=t2.AuthNo
 where t1.MenuNo='{0}'
    order by t2.AuthType,t1.AuthNo
", SqlText(pMenuNo));
                    }
                    return db.ExecuteDataTable(strSQL.ToString());
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取当前用户所在用户组在指定菜单下的权限
        /// </summary>
        /// <param name="pMenuNo"></param>
        /// <returns></returns>
        public DataTable GetAuthNotMenuByAuth(string pMenuNo)
        {
            try
            {
                if (Mtd.UseXml)
                {
                    // Even in XML mode the group rows come from the database. The query returns
                    // AuthNo for the valid groups of the current Mtd.UserName on this menu, and
                    // excludes menu-only rows whose AuthNo is null.
                    DataTable dt = db.ExecuteDataTable($@"
    select AuthNo from t_SYS_UserGroupAuthority t1
    where t1.UserGroupNo in (
    select A.UserGroupNo from t_SYS_UserGroupMapping A
      left join t_SYS_UserGroup B
      on A.UserGroupNo = B.UserGroupNo
      where A.UserName='{SqlText(Mtd.UserName)}' and B.IsValid=1
)
and t1.MenuNo='{SqlText(pMenuNo)}' and t1.AuthNo is not null
");
                    // Catalogue details come from Mtd.dtAuthority. Only the database side's AuthNo
                    // is trimmed before matching, and rows with no catalogue match drop out.
                    var v = from uga in dt.AsEnumerable()
                            join a in Mtd.dtAuthority.AsEnumerable()
                            on uga.Field<string>("AuthNo").Trim() equals a.Field<string>("AuthNo")
                            orderby a.Field<string>("AuthType"), a.Field<string>("AuthNo")
                            select a;
                    // Same positional fill as above. A user in two groups that hold the same
                    // authority gets that authority twice, since no step removes duplicates.
                    var dtRetval = Mtd.dtAuthority.Clone();
                    v.ToList().ForEach(q =>
                    {
                        dtRetval.Rows.Add(q.Field<string>("AuthNo"), q.Field<string>("Notes"),q.Field<string>("AuthType"));
                    });
                    return dtRetval;
                }
                else
                {
                    StringBuilder strSQL = new StringBuilder();
                    // Because of the left join, group rows whose AuthNo is missing from
                    // t_SYS_UserAuthority come back with null catalogue columns. Duplicates across
                    // groups are kept here as well.
                    strSQL.AppendFormat(@"
select t2.AuthNo,t2.Notes,t2.AuthType from t_SYS_UserGroupAuthority t1
left join t_SYS_UserAuthority t2 on t1.AuthNo=t2.AuthNo
where t1.UserGroupNo in (
    select A.UserGroupNo from t_SYS_UserGroupMapping A
      left join t_SYS_UserGroup B
      on A.UserGroupNo = B.UserGroupNo
      where A.UserName='{0}' and B.IsValid=1
) and t1.MenuNo='{1}' and t1.AuthNo is not null
order by t2.AuthType,t2.AuthNo
",SqlText(Mtd.UserName), SqlText(pMenuNo));
                    return db.ExecuteDataTable(strSQL.ToString());
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取全部用户组
        /// </summary>
        /// <returns></returns>
        public DataTable GetUserGroup()
        {
            try
            {
                StringBuilder strSQL = new StringBuilder();
                // Only groups with IsValid=1 are returned.
                strSQL.AppendLine("select * from t_SYS_UserGroup where IsValid=1 order by UserGroupNo");
                return db.ExecuteDataTable(strSQL.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取指定用户组对应菜单和权限
        /// </summary>
        /// <param name="pGroupNo"></param>
        /// <returns></returns>
        public DataTable GetGroupAuth(string pGroupNo)
        {
            try
            {
                StringBuilder strSQL = new StringBuilder();
                // Returns both the group's menu-only rows and its authority rows, unordered.
                strSQL.AppendFormat(@"
select * from t_SYS_UserGroupAuthority
 where UserGroupNo='{0}'
", SqlText(pGroupNo));
                return db.ExecuteDataTable(strSQL.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取默认用户组权限
        /// </summary>
        /// <returns></returns>
        public DataTable GetGroupAuthDefault()
        {
            try
            {
                StringBuilder strSQL = new StringBuilder();
                // Uses whichever IsDefault=1 group top(1) returns first. If no default group
                // exists, the subquery is null and no rows come back. Rows with a null or empty
                // UserGroupNo are excluded either way.
                strSQL.AppendLine(@"
	  select t2.[UserGroupNo]
          ,t2.[MenuNo]
          ,t2.[AuthNo]
          ,t2.[Notes]
          ,t2.[CreateTime]
	  from  [dbo].[t_SYS_UserGroupAuthority] t2
	  where t2.UserGroupNo=(
		select top(1) UserGroupNo
		from  [dbo].[t_SYS_UserGroup] t1 
		where t1.IsDefault=1 )
	  and t2.UserGroupNo is not null
	  and t2.UserGroupNo != ''
");

                return db.ExecuteDataTable(strSQL.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 更改菜单
        /// </summary>
        /// <param name="pGroupNo"></param>
        /// <param name="pMenuNo"></param>
        /// <param name="type">1 添加，2 移除</param>
        public void UpdateGroupMenu(string pGroupNo, string pMenuNo, int type)
        {
            try
            {
                StringBuilder strSQL = new StringBuilder();
                // Type 1 inserts a menu-only row with AuthNo left null, which is the form the
                // menu-removal delete and the AuthNo is not null filters above expect.
                if (type == 1)
                {//添加
                    strSQL.AppendFormat(@"
 insert into t_SYS_UserGroupAuthority ([UserGroupNo]
        ,MenuNo
      ,[CreateTime]) values (
 '{0}','{1}' ,getdate() )
", SqlText(pGroupNo), SqlText(pMenuNo));
                    db.ExecuteNonQuery(strSQL.ToString());
                }
                else if (type == 2)
                {//移除
                    // Deletes only the menu-only rows, so authority rows for the same group and
                    // menu remain.
                    strSQL.AppendFormat(@"
 delete from t_SYS_UserGroupAuthority where [UserGroupNo]='{0}' and 
      [MenuNo]= '{1}' and AuthNo is null
", SqlText(pGroupNo), SqlText(pMenuNo));
                    db.ExecuteNonQuery(strSQL.ToString());
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 更改权限
        /// </summary>
        /// <param name="pGroupNo"></param>
        /// <param name="pMenuNo"></param>
        /// <param name="pAuthNo"></param>
        /// <param name="pAuthType"></param>
        /// <param name="type">1 添加，2 移除</param>
        public void UpdateGroupAuth(string pGroupNo, string pMenuNo, string pAuthNo, string pAuthType, int type)
        {
            try
            {
                StringBuilder strSQL = new StringBuilder();
                // An authority row records AuthType, and removal must match all four values. The
                // same pAuthType must therefore be passed as when the row was added.
                if (type == 1)
                {//添加
                    strSQL.AppendFormat(@"
 insert into t_SYS_UserGroupAuthority (
  [UserGroupNo]
    ,MenuNo
      ,[AuthNo]
        ,AuthType
      ,[CreateTime]) values (
   '{0}','{1}','{2}','{3}',getdate()
  )
", SqlText(pGroupNo), SqlText(pMenuNo), SqlText(pAuthNo),SqlText(pAuthType));
                    db.ExecuteNonQuery(strSQL.ToString());
                }
                else if (type == 2)
                {//移除
                    strSQL.AppendFormat(@"
 delete from t_SYS_UserGroupAuthority where
  [UserGroupNo]='{0}' and MenuNo='{1}' and [AuthNo]='{2}' and [AuthType]='{3}'
", SqlText(pGroupNo), SqlText(pMenuNo), SqlText(pAuthNo), SqlText(pAuthType));
                    db.ExecuteNonQuery(strSQL.ToString());
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 更改权限2
        /// </summary>
        /// <param name="pGroupNo"></param>
        /// <param name="pMenuNo"></param>
        /// <param name="pAuthNo"></param>
        /// <param name="type">1 添加，2 移除</param>
        /// <param name="pParentAuthNo"></param>
        public void UpdateGroupAuth(string pGroupNo, string pMenuNo, string pAuthNo, int type, string pParentAuthNo)
        {
            try
            {
                StringBuilder strSQL = new StringBuilder();
                // This overload stores ParentAuthNo in place of AuthType. A null parent is written
                // as an empty string, and the delete then matches only rows whose ParentAuthNo is
                // empty.
                if (type == 1)
                {//添加
                    strSQL.AppendFormat(@"
 insert into t_SYS_UserGroupAuthority (
  [UserGroupNo]
    ,MenuNo
      ,[AuthNo]
        ,ParentAuthNo
      ,[CreateTime]) values (
   '{0}','{1}','{2}','{3}',getdate()
  )
", SqlText(pGroupNo), SqlText(pMenuNo), SqlText(pAuthNo),SqlText(pParentAuthNo));
                    db.ExecuteNonQuery(strSQL.ToString());
                }
                else if (type == 2)
                {//移除
                    strSQL.AppendFormat(@"
 delete from t_SYS_UserGroupAuthority where
  [UserGroupNo]='{0}' and MenuNo='{1}' and [AuthNo]='{2}' and [ParentAuthNo]='{3}'
", SqlText(pGroupNo), SqlText(pMenuNo), SqlText(pAuthNo), SqlText(pParentAuthNo));
                    db.ExecuteNonQuery(strSQL.ToString());
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
