/*
 * Reads login data. GetLoginInfo returns a live reader over a valid user's record joined to its
 * group mappings, and GetUser lists valid user names outside the 'sa' group. Both build SQL text
 * with SqlEscape-quoted values and run it through the instance's dbHelper.DB.
 */
#region	using region

using System;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;


using System.Security.Cryptography;

#endregion

namespace UserAuthority.DAL
{
    /// <summary>
    /// 登录相关操作
    /// </summary>
    public class D_Login : D_Common
    {
        UserAuthority.dbHelper.DB db = new dbHelper.DB();
        /// <summary>
        /// D-> DA.Login() USP_Login
        /// </summary>
        /// <returns></returns>
        public SqlDataReader GetLoginInfo(string sUser)
        {
            // The left join yields one row per group mapping, or a single row with a null
            // UserGroupNo when none exists; the caller must close the returned reader.
            return db.ExecuteReader(string.Format(@"
 select UserNo,t1.UserName,Password,UserNickName,t2.UserGroupNo from t_SYS_User t1
 left join t_SYS_UserGroupMapping t2 
 on t1.UserName=t2.UserName
  where t1.UserName='{0}' and t1.IsValid=1", SqlEscape(sUser)));
        }

        public DataTable GetUser()
        {
            try
            {
                
                StringBuilder sb = new StringBuilder();
                // Users with no mapping drop out, since the != 'sa' test is not true for null;
                // distinct removes names repeated across groups.
                sb.AppendLine(@"
    select distinct t1.UserName from t_sys_user t1
    left join t_SYS_UserGroupMapping t2 
    on t1.UserName=t2.UserName
    where t2.UserGroupNo != 'sa' and t1.IsValid=1
");

                DataTable _dt1 = db.ExecuteDataTable(sb.ToString());
                return _dt1;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="pValue"></param>
        /// <returns></returns>
        private static string SqlEscape(string pValue)
        {
            return pValue == null ? null : pValue.Replace("'", "''");
        }
    }
}
