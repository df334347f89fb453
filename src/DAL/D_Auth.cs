/*
 * Reads and rewrites the permission tables behind the menu. In t_SYS_UserGroupAuthority, a row
 * with a null AuthNo grants a whole menu and a row with an AuthNo grants one permission inside it,
 * with permissions linked through ParentAuthNo. Queries are built as strings, with quotes escaped
 * by EscapeSql, and run through db. The write methods gather their statements in an ArrayList,
 * hand them together to db.ExecuteSqlTran_1 and return its result. The reset methods build their
 * rows from Mtd.dtMenu and Mtd.dtMenuAuth, so those tables must be loaded for the inserts to be
 * produced.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Data;
using UserAuthority.Common;

namespace UserAuthority.DAL
{
    public class D_Auth : D_Common
    {
        UserAuthority.dbHelper.DB db = new UserAuthority.dbHelper.DB();
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubles single quotes so the value fits inside a '...' literal, e.g. a'b becomes
            // a''b; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// 获取菜单权限列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetAuthorityMenu()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // With no user name set, this returns the menus of groups flagged IsDefault and
                // IsValid; otherwise it returns those of the valid groups mapped to the user, so a
                // menu granted by two groups appears twice.
                if (UserAuthority.Common.Mtd.UserName.Trim() == "")
                {
                    sb.Append(@"
 select [MenuNo] from [t_SYS_UserGroupAuthority] where AuthNo is null and UserGroupNo in (
    select UserGroupNo from t_SYS_UserGroup where IsDefault=1 and IsValid=1
)
    order by MenuNo
                ");
                }
                else
                {
                    sb.AppendFormat(@"
 select [MenuNo] from [t_SYS_UserGroupAuthority] where AuthNo is null and UserGroupNo in (
    select A.UserGroupNo from t_SYS_UserGroupMapping A
      left join t_SYS_UserGroup B
      on A.UserGroupNo = B.UserGroupNo
      where A.UserName='{0}' and B.IsValid=1
)
    order by MenuNo
                ", EscapeSql(UserAuthority.Common.Mtd.UserName));
                }
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// sa账号重置权限
        /// </summary>
        /// <returns></returns>
        public bool ResetSaAuth()
        {
            try
            {
                ArrayList al = new ArrayList();
                StringBuilder sb = new StringBuilder();
                // The sa group's rows are deleted first and then rebuilt from scratch by the
                // statements added below.
                sb.Append(@"delete from [t_SYS_UserGroupAuthority] where UserGroupNo='sa'");
                al.Add(sb.ToString());
                if (UserAuthority.Common.Mtd.dtMenu != null)
                {
                    foreach (DataRow drM in UserAuthority.Common.Mtd.dtMenu.Rows)
                    {
                        // Adds one menu-level row per row of Mtd.dtMenu, with no validity filter,
                        // each with AuthType 0.
                        sb.AppendFormat(@"
insert into [t_SYS_UserGroupAuthority] (
        [UserGroupNo]
      ,[MenuNo]
      ,[AuthNo]
      ,[AuthType] ) values (
            'sa','{0}',null,0
        )
", EscapeSql(drM["MenuNo"].ToString()));
                    }
                    al.Add(sb.ToString());
                }
                if (UserAuthority.Common.Mtd.dtMenuAuth != null)
                {
                    sb.Clear();
                    foreach (DataRow drMA in UserAuthority.Common.Mtd.dtMenuAuth.Rows)
                    {
                        // Adds one permission row per row of Mtd.dtMenuAuth, copying its MenuNo,
                        // AuthNo, ParentAuthNo and AuthType.
                        sb.AppendFormat(@"
insert into [t_SYS_UserGroupAuthority] (
        [UserGroupNo]
      ,[MenuNo]
      ,[AuthNo]
        ,[ParentAuthNo]
        ,[AuthType]
        ) values (
            'sa','{0}','{1}','{2}','{3}'
        )
", EscapeSql(drMA["MenuNo"].ToString()), EscapeSql(drMA["AuthNo"].ToString()), EscapeSql(drMA["ParentAuthNo"].ToString()), EscapeSql(drMA["AuthType"].ToString()));
                    }
                    al.Add(sb.ToString());
                }
                sb.Clear();
                // Menus M038 and M039 get one row per user in t_SYS_User, with the user name
                // stored in AuthNo and AuthType 1.
                sb.AppendLine(
                    @"
    insert into [t_SYS_UserGroupAuthority] (
        [UserGroupNo]
      ,[MenuNo]
      ,[AuthNo]
      ,[AuthType] ) select 'sa','M038',UserName,1 from t_SYS_User 
");
                sb.AppendLine(
                    @"
insert into [t_SYS_UserGroupAuthority] (
        [UserGroupNo]
      ,[MenuNo]
      ,[AuthNo]
      ,[AuthType] ) select 'sa','M039',UserName,1 from t_SYS_User
");
                al.Add(sb.ToString());
                // All collected statements go to db in a single call, and the method returns that
                // call's bool.
                return db.ExecuteSqlTran_1(al);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 重置所有权限
        /// </summary>
        /// <returns></returns>
        public bool Reset()
        {
            try
            {
                ArrayList al = new ArrayList();
                StringBuilder sb = new StringBuilder();
                sb.Clear();
                // Empties the user, group, mapping and authority tables, in that order.
                sb.AppendLine("Truncate  table  [t_SYS_User] ");
                al.Add(sb.ToString());
                sb.Clear();
                sb.AppendLine("Truncate table [t_SYS_UserGroup] ");
                al.Add(sb.ToString());
                sb.Clear();
                sb.AppendLine("Truncate table [t_SYS_UserGroupMapping] ");
                al.Add(sb.ToString());
                sb.Clear();
                sb.AppendLine("Truncate table [t_SYS_UserGroupAuthority] ");
                al.Add(sb.ToString());
                bool isSuccess = db.ExecuteSqlTran_1(al);
                // IsAppStarted is cleared and a new D_Common is constructed only after success; on
                // failure the flag is left unchanged.
                if (isSuccess)
                {
                    UserAuthority.Common.Mtd.IsAppStarted = false;
                    new D_Common();
                }
                return isSuccess;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 所有角色都具有的菜单权限赋予一遍
        /// </summary>
        /// <returns></returns>
        public bool ResetAllRoleHaveMenuAuth()
        {
            try
            {
                bool isSuccess = false;
                StringBuilder sb = new StringBuilder();
                ArrayList al = new ArrayList();
                // Only valid groups receive rows; when there are none, false is returned and
                // nothing is written.
                sb.AppendLine(@" select UserGroupNo from t_SYS_UserGroup where IsValid=1 ");
                DataTable dt = db.ExecuteDataTable(sb.ToString());
                if (dt == null || dt.Rows.Count < 1)
                {
                    return isSuccess;
                }
                sb.Clear();
                if (UserAuthority.Common.Mtd.dtMenuAuth != null)
                {
                    // Rows flagged AllRoleDefaultHave = 1 are given to every group, so 3 groups
                    // and 4 flagged rows make 12 insert statements in one batch string.
                    DataRow[] drRecords = UserAuthority.Common.Mtd.dtMenuAuth.Select("AllRoleDefaultHave = 1");
                    if (drRecords != null && drRecords.Length != 0)
                    {
                        foreach (DataRow ug in dt.Rows)
                        {
                            foreach (DataRow r in drRecords)
                            {
                                //此菜单项
                                if (string.IsNullOrWhiteSpace(r["AuthNo"].ToString()))
                                {
                                    // A blank AuthNo produces a menu-level row without AuthNo or
                                    // ParentAuthNo columns; AuthType is written unquoted in both
                                    // forms, so it must hold a number.
                                    sb.AppendLine(@" insert into [t_SYS_UserGroupAuthority] ([UserGroupNo],[MenuNo],[CreateTime],[AuthType]");
                                    sb.AppendLine(string.Format(@") values ( '{0}','{1}',getdate(),{2})", EscapeSql(ug["UserGroupNo"].ToString()), EscapeSql(r["MenuNo"].ToString()), r["AuthType"].ToString()));
                                }
                                else
                                {
                                    sb.AppendLine(@" insert into [t_SYS_UserGroupAuthority] ([UserGroupNo],[MenuNo],[AuthNo],[ParentAuthNo],[CreateTime],[AuthType]");
                                    sb.AppendLine(string.Format(@") values ( '{0}','{1}','{2}','{3}',getdate(),{4})", EscapeSql(ug["UserGroupNo"].ToString()), EscapeSql(r["MenuNo"].ToString()), EscapeSql(r["AuthNo"].ToString()), EscapeSql(r["ParentAuthNo"].ToString()), r["AuthType"].ToString()));
                                }
                            }
                        }
                        al.Add(sb.ToString());
                        isSuccess = db.ExecuteSqlTran_1(al);
                    }
                }
                // Also false when dtMenuAuth is null or has no flagged rows.
                return isSuccess;

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取角色的权限菜单（只有菜单级别）
        /// </summary>
        /// <param name="RoleNo"></param>
        /// <returns></returns>
        public DataTable GetRoleAuthMenuByRole(string RoleNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Grouping by MenuNo returns each menu the role holds at menu level once.
                sb.AppendFormat(@"select [MenuNo] FROM [t_SYS_UserGroupAuthority] where UserGroupNo='{0}' and AuthNo is null group by MenuNo", EscapeSql(RoleNo));
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取指定角色的菜单权限
        /// </summary>
        /// <param name="RoleNo"></param>
        /// <param name="MenuNo"></param>
        /// <returns></returns>
        public DataTable GetRoleAuthByRole(string RoleNo, string MenuNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Returns only the role's permission rows for this menu, each with its
                // ParentAuthNo, so the tree can be rebuilt from them.
                sb.AppendFormat(@"select [AuthNo]   ,[ParentAuthNo]  FROM  [t_SYS_UserGroupAuthority] where UserGroupNo='{0}' and MenuNo='{1}' and AuthNo is not null", EscapeSql(RoleNo), EscapeSql(MenuNo));
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取当前登陆人指定菜单所拥有的权限信息
        /// </summary>
        /// <param name="pMenuNo"></param>
        /// <returns></returns>
        public DataTable GetLoginRoleAuth(string pMenuNo = "M035")
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Selects the distinct AuthNo values that the current user's valid groups hold
                // under pMenuNo; the constant IsDefaultEnable column in this query is not carried
                // into the result.
                sb.AppendFormat("select distinct AuthNo  ,'1' IsDefaultEnable from t_SYS_UserGroupAuthority where MenuNo='{0}' ", EscapeSql(pMenuNo));
                sb.AppendLine("and UserGroupNo in ( ");
                sb.AppendLine("select A.UserGroupNo from t_SYS_UserGroupMapping A ");
                sb.AppendLine("left join t_SYS_UserGroup B ");
                sb.AppendLine("on A.UserGroupNo = B.UserGroupNo ");
                sb.AppendFormat("where A.UserName='{0}' and B.IsValid=1 ", EscapeSql(Mtd.UserName));
                sb.AppendLine(")  ");
                DataTable dt = db.ExecuteDataTable(sb.ToString());
                // Each AuthNo is matched to the menu row whose MenuNo equals it, and AuthNo values
                // with no matching menu are dropped; the output values come from Mtd.dtMenu, and
                // Field<string> needs those columns to be string typed.
                var result = from m in dt.AsEnumerable()
                             join q in UserAuthority.Common.Mtd.dtMenu.AsEnumerable()
                             on m.Field<string>("AuthNo") equals q.Field<string>("MenuNo")
                             select new { ParentMenuNo = q.Field<string>("ParentMenuNo"), MenuText = q.Field<string>("MenuText"), MenuNo = q.Field<string>("MenuNo"), IsDefaultEnable = q.Field<string>("IsDefaultEnable") };
                // The result is rebuilt as a new four-column table whose columns take the default
                // string type.
                DataTable dtRetval = new DataTable();
                dtRetval.Columns.Add("MenuNo");
                dtRetval.Columns.Add("MenuText");
                dtRetval.Columns.Add("ParentMenuNo");
                dtRetval.Columns.Add("IsDefaultEnable");
                result.ToList().ForEach(q =>
                {
                    dtRetval.Rows.Add(q.MenuNo, q.MenuText, q.ParentMenuNo, q.IsDefaultEnable);
                });
                return dtRetval;
            }
            catch
            {
                throw;
            }
        }
    }
}
