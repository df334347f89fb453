/*
 * Data access for users, roles (user groups) and fingerprint templates over SQL Server tables.
 * Each method builds its SQL text in a StringBuilder and runs it through one DB helper. Values
 * always go in as parameters via _Parameter, never as concatenated SQL. The sa role is treated as
 * special: both the user list and the role list leave it out. Fingerprint ids are assigned here,
 * not by the database.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using UserAuthority.Model;

namespace UserAuthority.DAL
{
    /// <summary>
    /// 用户、角色、指纹的数据访问
    /// </summary>
    public class D_User : D_Common
    {
        /// <summary>
        /// Shared by all queries of this instance.
        /// </summary>
        UserAuthority.dbHelper.DB db = new UserAuthority.dbHelper.DB();

        /// <summary>
        /// Maps null to DBNull.Value so the column gets SQL NULL; a parameter whose Value is null
        /// would be reported by SQL Server as not supplied.
        /// </summary>
        private static SqlParameter _Parameter(string name, object value)
        {
            return new SqlParameter(name, value ?? DBNull.Value);
        }

        /// <summary>
        /// 获取不属于sa角色的用户
        /// </summary>
        public DataTable GetUserNotSa()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // The "UserName is not null" filter matters, because NOT IN against a list
                // containing NULL yields no rows at all, which would hide every user.
                sb.AppendLine(@"
 select t1.UserNo,t1.UserName,t1.UserNickName,t1.Notes,t1.CreateTime,t1.IsValid,t1.CardNo from t_SYS_User t1
 where t1.UserName not in (select UserName from t_SYS_UserGroupMapping where UserGroupNo='sa' and UserName is not null)
 order by t1.id");
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        public bool CheckUserNameIfExists(string userName)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("select count(*) from t_SYS_User where UserName=@UserName");
                // count(*) comes back as an object and is converted, so any number of matching
                // rows above zero means the name is taken.
                return Convert.ToInt32(db.ExecuteScalar(sb.ToString(), _Parameter("@UserName", userName))) > 0;
            }
            catch
            {
                throw;
            }
        }

        public bool AddUser(UserModel um)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // CreateTime and UpdateTime both take the database server's clock, not the
                // client's.
                sb.AppendLine(@"
 insert into t_SYS_User (UserNo,UserName,Password,UserNickName,Notes,CreateTime,UpdateTime,IsValid,CardNo)
 values (@UserNo,@UserName,@Password,@UserNickName,@Notes,getdate(),getdate(),@IsValid,@CardNo)");
                return db.ExecuteNonQuery(sb.ToString(), _Parameter("@UserNo", um.UserNo), _Parameter("@UserName", um.UserName), _Parameter("@Password", um.Password),
                    _Parameter("@UserNickName", um.UserNickName), _Parameter("@Notes", um.Notes), _Parameter("@IsValid", um.IsValid), _Parameter("@CardNo", um.CardNo)) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 按登录账号修改用户；密码为空时不修改密码，用户编号不修改
        /// </summary>
        public bool UpdateUser(UserModel um)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("update t_SYS_User set UserNickName=@UserNickName,Notes=@Notes,IsValid=@IsValid,CardNo=@CardNo,UpdateTime=getdate()");
                // The Password clause is added only for a non-empty password, so blank input never
                // overwrites the stored one. @Password is still passed below; SQL Server accepts a
                // supplied parameter that the text does not use.
                if (!string.IsNullOrEmpty(um.Password))
                {
                    sb.Append(",Password=@Password");
                }
                // Rows are matched by UserName, so the login name cannot be changed here, and
                // UserNo is never in the SET list.
                sb.Append(" where UserName=@UserName");
                return db.ExecuteNonQuery(sb.ToString(), _Parameter("@UserNickName", um.UserNickName), _Parameter("@Notes", um.Notes), _Parameter("@IsValid", um.IsValid),
                    _Parameter("@CardNo", um.CardNo), _Parameter("@Password", um.Password), _Parameter("@UserName", um.UserName)) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除用户及其角色对应关系
        /// </summary>
        public bool DeleteUser(string userName)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("delete from t_SYS_User where UserName=@UserName");
                // The row count is kept from this delete only, so the result reports whether the
                // user existed.
                int count = db.ExecuteNonQuery(sb.ToString(), _Parameter("@UserName", userName));
                // Clear empties the builder so the second statement replaces the first instead of
                // being appended to it.
                sb.Clear();
                sb.Append("delete from t_SYS_UserGroupMapping where UserName=@UserName");
                // A separate call removes the user's role mappings; it runs even when no user row
                // was deleted.
                db.ExecuteNonQuery(sb.ToString(), _Parameter("@UserName", userName));
                return count > 0;
            }
            catch
            {
                throw;
            }
        }

        public bool ResetPassword(string userName, string passwordHash)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("update t_SYS_User set Password=@Password,UpdateTime=getdate() where UserName=@UserName");
                return db.ExecuteNonQuery(sb.ToString(), _Parameter("@Password", passwordHash), _Parameter("@UserName", userName)) > 0;
            }
            catch
            {
                throw;
            }
        }

        public bool CheckGroupNoIfExists(string groupNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("select count(*) from t_SYS_UserGroup where UserGroupNo=@UserGroupNo");
                return Convert.ToInt32(db.ExecuteScalar(sb.ToString(), _Parameter("@UserGroupNo", groupNo))) > 0;
            }
            catch
            {
                throw;
            }
        }

        public bool AddGroup(UserGroupModel ugm)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // New roles are always inserted with IsDefault 0.
                sb.AppendLine(@"
 insert into t_SYS_UserGroup (UserGroupNo,UserGroupName,UserGroupNameText,Notes,CreateTime,UpdateTime,IsValid,IsDefault)
 values (@UserGroupNo,@UserGroupName,@UserGroupNameText,@Notes,getdate(),getdate(),@IsValid,0)");
                return db.ExecuteNonQuery(sb.ToString(), _Parameter("@UserGroupNo", ugm.GroupNo), _Parameter("@UserGroupName", ugm.GroupName),
                    _Parameter("@UserGroupNameText", ugm.GroupNameText), _Parameter("@Notes", ugm.Notes), _Parameter("@IsValid", ugm.IsValid)) > 0;
            }
            catch
            {
                throw;
            }
        }

        public bool UpdateGroup(UserGroupModel ugm)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // UserGroupNo is the key in the WHERE clause and is not changed.
                sb.AppendLine(@"
 update t_SYS_UserGroup set UserGroupName=@UserGroupName,UserGroupNameText=@UserGroupNameText,Notes=@Notes,IsValid=@IsValid,UpdateTime=getdate()
 where UserGroupNo=@UserGroupNo");
                return db.ExecuteNonQuery(sb.ToString(), _Parameter("@UserGroupName", ugm.GroupName), _Parameter("@UserGroupNameText", ugm.GroupNameText),
                    _Parameter("@Notes", ugm.Notes), _Parameter("@IsValid", ugm.IsValid), _Parameter("@UserGroupNo", ugm.GroupNo)) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取sa以外的有效角色
        /// </summary>
        public DataTable GetUserGroupNotSa()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Only valid roles (IsValid=1) other than sa are returned, ordered by role number.
                sb.Append("select UserGroupNo,UserGroupName,UserGroupNameText,Notes from t_SYS_UserGroup where IsValid=1 and UserGroupNo!='sa' order by UserGroupNo");
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取用户指纹模板；userNo为空时获取全部
        /// </summary>
        public DataTable GetUserFingers(string userNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // "@UserNo=''" makes an empty value match every row. The left join keeps templates
                // whose UserNo has no user row, with UserName NULL.
                sb.AppendLine(@"
 select t1.FingerFPID,t1.FingerTemplate,t1.UserNo,t2.UserName from t_SYS_UserFinger t1
 left join t_SYS_User t2 on t1.UserNo=t2.UserNo
 where @UserNo='' or t1.UserNo=@UserNo
 order by t1.FingerFPID");
                // A null userNo becomes "", so null and empty both return all fingerprints.
                return db.ExecuteDataTable(sb.ToString(), _Parameter("@UserNo", userNo ?? ""));
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存指纹模板，FingerFPID取已有最大值加一
        /// </summary>
        public bool AddUserFinger(UserFingerModel uf, ref int FingerFPID)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("select max(FingerFPID) from t_SYS_UserFinger");
                // max() over an empty table returns NULL, which the next line turns into 1. For
                // example, a largest existing id of 7 gives 8.
                object maxId = db.ExecuteScalar(sb.ToString());
                // The ref argument is set before the insert runs, so the caller sees the chosen id
                // even if the insert then fails.
                FingerFPID = (maxId == null || maxId == DBNull.Value) ? 1 : Convert.ToInt32(maxId) + 1;
                sb.Clear();
                sb.AppendLine(@"
 insert into t_SYS_UserFinger (UserNo,FingerFPID,FingerTemplate,Notes,CreateTime)
 values (@UserNo,@FingerFPID,@FingerTemplate,@Notes,getdate())");
                return db.ExecuteNonQuery(sb.ToString(), _Parameter("@UserNo", uf.UserNo), _Parameter("@FingerFPID", FingerFPID),
                    _Parameter("@FingerTemplate", uf.FingerTemplate), _Parameter("@Notes", uf.Notes)) > 0;
            }
            catch
            {
                throw;
            }
        }

        public string GetUserByFingerFPID(int fpid)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("select UserNo from t_SYS_UserFinger where FingerFPID=@FingerFPID");
                object userNo = db.ExecuteScalar(sb.ToString(), _Parameter("@FingerFPID", fpid));
                // A null result becomes "". If a DBNull comes back, ToString also yields "".
                return userNo == null ? "" : userNo.ToString();
            }
            catch
            {
                throw;
            }
        }
    }
}
