/*
 * Integration tests against the live database that check first-run setup and transaction rollback.
 * Both tests construct D_Login before touching the database and rely on that constructor to create
 * the tables, seed the role groups and accounts, and write the XML files that Mtd points at.
 */
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using UserAuthority.Common;
using UserAuthority.DAL;
using UserAuthority.dbHelper;
using Xunit;

namespace UserAuthority.Tests
{
    public class SetupTests
    {
        [Fact]
        public void FirstRunCreatesTablesSeedsGroupsAccountsAndWritesXmlFiles()
        {
            new D_Login();
            DB db = new DB();
            foreach (string table in new[] { "t_SYS_User", "t_SYS_UserGroup", "t_SYS_UserGroupAuthority", "t_SYS_UserGroupMapping", "t_SYS_UserFinger" })
            {
                // object_id gives null for a missing object, so the count is 1 only when the dbo
                // table exists.
                Assert.Equal(1, db.ExecuteScalar("select count(*) from sysobjects where id = object_id(@name)", new SqlParameter("@name", "dbo." + table)));
            }
            DataTable groups = db.ExecuteDataTable("select UserGroupNo, IsDefault from t_SYS_UserGroup");
            // The left set is what the table holds, so Subset passes when all five seeded numbers
            // are in it, even if other tests have added roles.
            Assert.Subset(groups.AsEnumerable().Select(r => r["UserGroupNo"].ToString()).ToHashSet(), new[] { "default", "level-1", "level-2", "level-3", "sa" }.ToHashSet());
            Assert.Equal("default", new D_Common().GetDefaultGroup());

            DataTable account = db.ExecuteDataTable(@"select t1.Password, t2.UserGroupNo from t_SYS_User t1
 join t_SYS_UserGroupMapping t2 on t1.UserName = t2.UserName where t1.UserName = @name", new SqlParameter("@name", "level-1"));
            // Passwords are stored as Mtd.md5 hashes, and Rows[0] throws if the level-1 account or
            // its group mapping is missing.
            Assert.Equal(Mtd.md5("1234"), account.Rows[0]["Password"]);
            Assert.Equal("level-1", account.Rows[0]["UserGroupNo"]);

            Assert.True(File.Exists(Mtd.xmlFilePathMenu) && File.Exists(Mtd.xmlFilePathAuthority) && File.Exists(Mtd.xmlFilePathMenuAuth));
            Assert.Contains(Mtd.dtMenu.AsEnumerable(), r => r["MenuNo"].ToString() == "M038");
        }

        [Fact]
        public void TransactionWithAFailingStatementLeavesNothingBehind()
        {
            new D_Login();
            DB db = new DB();
            // The first insert would succeed on its own, so the false result and the zero count
            // below show it was rolled back when the last statement failed.
            bool done = db.ExecuteSqlTran_1(new System.Collections.ArrayList {
                "insert into t_SYS_UserGroup (UserGroupNo) values ('tx-group')", "", "insert into no_such_table values (1)" });
            Assert.False(done);
            Assert.Equal(0, db.ExecuteScalar("select count(*) from t_SYS_UserGroup where UserGroupNo = @no", new SqlParameter("@no", "tx-group")));
        }
    }
}
