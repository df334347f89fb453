/*
 * Wraps ADO.NET access to SQL Server. Every method opens its own SqlConnection from the configured
 * string, and all except ExecuteReader dispose it before returning. The private _CreateCommand
 * binds optional parameters and is shared by the single-statement methods; the transaction and
 * save methods build their commands themselves. Callers therefore hold no connection between
 * calls, except that the caller of ExecuteReader owns the open connection until it closes the
 * reader.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace UserAuthority.dbHelper
{
    /// <summary>
    /// SQL Server 访问帮助类。连接字符串取宿主程序配置文件中 connectionStrings 的 "UserAuthority" 项。
    /// </summary>
    public class DB
    {
        private string ConnectionString
        {
            // The string is read on every call; a missing "UserAuthority" entry makes the indexer
            // return null and this getter throw NullReferenceException.
            get { return ConfigurationManager.ConnectionStrings["UserAuthority"].ConnectionString; }
        }

        private SqlCommand _CreateCommand(SqlConnection conn, string sql, SqlParameter[] parms)
        {
            SqlCommand cmd = new SqlCommand(sql, conn);
            if (parms != null)
            {
                cmd.Parameters.AddRange(parms);
            }
            return cmd;
        }

        /// <summary>
        /// 执行查询，返回DataTable
        /// </summary>
        public DataTable ExecuteDataTable(string sql, params SqlParameter[] parms)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlDataAdapter da = new SqlDataAdapter(_CreateCommand(conn, sql, parms)))
            {
                DataTable dt = new DataTable();
                // Fill opens the closed connection itself and closes it again, so no Open call is
                // needed here.
                da.Fill(dt);
                return dt;
            }
        }

        /// <summary>
        /// 执行查询，返回SqlDataReader；关闭reader时同时关闭连接
        /// </summary>
        public SqlDataReader ExecuteReader(string sql, params SqlParameter[] parms)
        {
            // This connection is not in a using block because CommandBehavior.CloseConnection
            // hands it to the reader; the caller must close or dispose the reader to release it.
            SqlConnection conn = new SqlConnection(ConnectionString);
            try
            {
                conn.Open();
                return _CreateCommand(conn, sql, parms).ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                // If opening or executing fails, the connection is closed before rethrowing, since
                // no reader exists yet to own it.
                conn.Close();
                throw;
            }
        }

        /// <summary>
        /// 执行SQL，返回受影响行数
        /// </summary>
        public int ExecuteNonQuery(string sql, params SqlParameter[] parms)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                return _CreateCommand(conn, sql, parms).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 执行查询，返回第一行第一列
        /// </summary>
        public object ExecuteScalar(string sql, params SqlParameter[] parms)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                // Returns null when the query yields no rows and DBNull.Value when the first cell
                // is NULL.
                return _CreateCommand(conn, sql, parms).ExecuteScalar();
            }
        }

        /// <summary>
        /// 在一个事务中执行列表中所有非空SQL，全部成功则提交并返回true，任一失败则回滚并返回false
        /// </summary>
        public bool ExecuteSqlTran_1(ArrayList sqlList)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                SqlTransaction tran = conn.BeginTransaction();
                try
                {
                    foreach (object sql in sqlList)
                    {
                        // Null or blank entries are skipped, so an empty list commits an empty
                        // transaction and returns true.
                        if (sql == null || string.IsNullOrWhiteSpace(sql.ToString()))
                        {
                            continue;
                        }
                        SqlCommand cmd = new SqlCommand(sql.ToString(), conn, tran);
                        cmd.ExecuteNonQuery();
                    }
                    tran.Commit();
                    return true;
                }
                catch
                {
                    // The exception is not rethrown: callers see only false, and every earlier
                    // statement in the list is undone.
                    tran.Rollback();
                    return false;
                }
            }
        }

        /// <summary>
        /// 将DataTable的修改通过selectSql对应的SqlDataAdapter写回数据库
        /// </summary>
        public void SaveDgvChg(string selectSql, DataTable dt, DataGridView dgv)
        {
            if (dgv != null)
            {
                // Commits a cell that is still being edited into the bound DataTable before the
                // update runs.
                dgv.EndEdit();
            }
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlDataAdapter da = new SqlDataAdapter(selectSql, conn))
            using (SqlCommandBuilder cb = new SqlCommandBuilder(da))
            {
                da.Update(dt);
            }
        }
    }
}
