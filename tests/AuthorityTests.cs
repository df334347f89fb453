/*
 * xUnit tests that grant and revoke menus and rights for test roles, then read them back through
 * the permission queries, the menu XML tables, the reset routines and the API error log. They
 * share static Mtd state. The SignIn helper sets Mtd.UserName and Mtd.UserGroupNo, which several
 * queries are expected to filter by. Mtd.dtMenu and Mtd.dtMenuAuth are live shared tables, so a
 * test that edits them puts the old values back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using UserAuthority.BLL;
using UserAuthority.Common;
using UserAuthority.DAL;
using UserAuthority.dbHelper;
using UserAuthority.Model;
using Xunit;

namespace UserAuthority.Tests
{
    public class AuthorityTests
    {
        /// <summary>
        /// Returns one column as strings in row order; a DBNull cell becomes an empty string,
        /// because DBNull.ToString() returns "".
        /// </summary>
        static List<string> Column(DataTable dt, string name)
        {
            return dt.AsEnumerable().Select(r => r[name].ToString()).ToList();
        }

        /// <summary>
        /// Uses one value for both user and group, which fits the test roles: after a login as
        /// level-1, both are expected to be level-1.
        /// </summary>
        static void SignIn(string user)
        {
            Mtd.UserName = user;
            Mtd.UserGroupNo = user;
        }

        [Fact]
        public void PermissionQueriesSeeWhatARoleWasGranted()
        {
            D_Management dm = new D_Management();
            // Builds a two-level grant on M010, with right A under root "0" and D under A, which
            // the tree asserts expect as A with one child D; a final 1 grants and 2 revokes.
            dm.UpdateGroupMenu("level-2", "M010", 1);
            dm.UpdateGroupAuth("level-2", "M010", "A", 1, "0");
            dm.UpdateGroupAuth("level-2", "M010", "D", 1, "A");
            // Grants M038 with M035 in the second position; GetLoginRoleAuth("M035") is then
            // expected to return M038 as its only row.
            dm.UpdateGroupAuth("level-2", "M035", "M038", "3", 1);
            SignIn("level-2");

            List<AuthModel> tree = new B_Api().GetAuthByMenuNo("M010");
            Assert.Equal("A", tree.Single().AuthNo);
            Assert.Equal("D", tree.Single().ListChildAuth.Single().AuthNo);
            Assert.Null(tree.Single().ListChildAuth.Single().ListChildAuth);

            B_Interface bi = new B_Interface();
            Assert.True(bi.CheckAuth("M010", "D"));
            Assert.False(bi.CheckAuth("M010", "M"));
            Assert.False(bi.CheckAuth("M011", "A"));

            B_Auth ba = new B_Auth();
            Assert.Contains("M010", Column(ba.GetRoleAuthMenuByRole("level-2"), "MenuNo"));
            Assert.Equal(new[] { "A", "D" }, Column(ba.GetRoleAuthByRole("level-2", "M010"), "AuthNo").OrderBy(s => s));
            DataRow menu = ba.GetLoginRoleAuth("M035").Rows.Cast<DataRow>().Single();
            Assert.Equal("M038", menu["MenuNo"]);
            Assert.Equal("用户管理", menu["MenuText"]);

            B_Api api = new B_Api();
            // Only the right password, 1234, is expected to yield the tree; a wrong one gives an
            // empty list rather than an exception.
            Assert.Equal("A", api.GetAuthByUserAndMenuNo("level-2", "1234", "M010").Single().AuthNo);
            Assert.Empty(api.GetAuthByUserAndMenuNo("level-2", "wrong", "M010"));
            Assert.Contains("level-2", Column(api.GetUser(), "UserName"));
            // Clearing the signed-in group must empty the result, which shows that the tree
            // follows Mtd.UserGroupNo.
            Mtd.UserGroupNo = "";
            Assert.Empty(api.GetAuthByMenuNo("M010"));
        }

        [Fact]
        public void ManagementGrantsAndRevokesMenusAndRights()
        {
            D_Management dm = new D_Management();
            // Formats each grant as menu:right:type; a bare menu grant has an empty AuthNo, so
            // M013 granted alone shows as "M013::0".
            Func<List<string>> grants = () => dm.GetGroupAuth("level-3").AsEnumerable()
                .Select(r => r["MenuNo"] + ":" + r["AuthNo"] + ":" + r["AuthType"]).ToList();

            dm.UpdateGroupMenu("level-3", "M013", 1);
            dm.UpdateGroupAuth("level-3", "M013", "M", "0", 1);
            Assert.Contains("M013::0", grants());
            Assert.Contains("M013:M:0", grants());
            Assert.Contains("M013", Column(dm.GetAuthority("level-3"), "MenuNo"));

            dm.UpdateGroupMenu("level-3", "M013", 2);
            dm.UpdateGroupAuth("level-3", "M013", "M", "0", 2);
            Assert.DoesNotContain(grants(), g => g.StartsWith("M013"));

            Assert.All(dm.GetGroupAuthDefault().AsEnumerable(), r => Assert.Equal("default", r["UserGroupNo"]));
            Assert.Equal(new[] { "level-1", "level-2", "level-3" }, Column(dm.GetUserGroup(), "UserGroupNo").Where(g => g.StartsWith("level")));

            DataTable rights = dm.GetAuthNotMenu("M007");
            Assert.Equal(new[] { "A:新增:0", "D:删除:0", "M:编辑:0" }, rights.AsEnumerable().Select(r => r["AuthNo"] + ":" + r["Notes"] + ":" + r["AuthType"]).OrderBy(s => s));
            Assert.Equal(3, dm.GetAuthAll().Rows.Count);
            Assert.True(dm.CheckIfExistAuthNo("D"));
            Assert.False(dm.CheckIfExistAuthNo("X"));

            dm.UpdateGroupAuth("level-3", "M007", "D", "0", 1);
            SignIn("level-3");
            // GetAuthNotMenuByAuth is expected to narrow the three rights of M007 to those the
            // signed-in group holds, here only D.
            Assert.Equal(new[] { "D:删除" }, dm.GetAuthNotMenuByAuth("M007").AsEnumerable().Select(r => r["AuthNo"] + ":" + r["Notes"]));
        }

        [Fact]
        public void MenuSettingsReadAndWriteTheXmlTables()
        {
            D_Menu dmenu = new D_Menu();
            // GetMenus hands out the shared Mtd.dtMenu itself, as the next assert checks, so a
            // copy is kept to restore the file at the end.
            DataTable original = dmenu.GetMenus().Copy();
            Assert.Same(Mtd.dtMenu, dmenu.GetMenus());
            // The next free menu name is expected to be M054 now, M055 once a row named M054 is
            // saved, and M054 again after the restore.
            Assert.Equal("M054", dmenu.GetMenuName());

            DataTable changed = original.Copy();
            changed.Rows.Add("M054", "M001", "新菜单", "M0107", "1", "1", "1", "1", "");
            dmenu.SaveMenus(changed, null);
            Assert.Contains("新菜单", File.ReadAllText(Mtd.xmlFilePathMenu));
            Assert.Equal("M055", dmenu.GetMenuName());

            dmenu.UpdateMenuAuth("M054", "A", "0", 1);
            Assert.Contains("M054", File.ReadAllText(Mtd.xmlFilePathMenuAuth));
            Assert.Equal(new[] { "A:新增:0" }, dmenu.GetFormAuth("M054").AsEnumerable().Select(r => r["AuthNo"] + ":" + r["Notes"] + ":" + r["AuthType"]));
            dmenu.UpdateMenuAuth("M054", "A", "0", 2);
            Assert.Empty(dmenu.GetFormAuth("M054").Rows);

            dmenu.SaveMenus(original, null);
            Assert.Equal("M054", dmenu.GetMenuName());
        }

        [Fact]
        public void ResetsGiveSaEveryMenuReseedAndGrantWhatEveryRoleHas()
        {
            B_Auth ba = new B_Auth();
            Assert.True(ba.ResetSaAuth());
            // Except keeps any menu in dtMenu that sa lacks, so an empty result means sa holds
            // every menu after the reset.
            Assert.Empty(Mtd.dtMenu.AsEnumerable().Select(r => r["MenuNo"].ToString()).Except(Column(ba.GetRoleAuthMenuByRole("sa"), "MenuNo")));

            Assert.False(ba.ResetAllRoleHaveMenuAuth());
            // every row alike: Mono's DataTable.Select misses numbers among mixed text values
            foreach (DataRow r in Mtd.dtMenuAuth.Rows) r["AllRoleDefaultHave"] = "1";
            try
            {
                Assert.True(ba.ResetAllRoleHaveMenuAuth());
                Assert.Equal(new[] { "A", "D", "M" }, Column(ba.GetRoleAuthByRole("level-1", "M007"), "AuthNo").OrderBy(s => s));
            }
            finally
            {
                // Puts "-1" back on every row even when an assert fails, because dtMenuAuth is
                // shared with the other tests.
                foreach (DataRow r in Mtd.dtMenuAuth.Rows) r["AllRoleDefaultHave"] = "-1";
            }

            // The extra account must be gone after Reset; ordinal ordering puts "LanteBex" first
            // because uppercase L (0x4C) sorts before lowercase l (0x6C).
            new B_User().AddUser(new UserModel { UserNo = "tmp", UserName = "tmp", Password = "", UserNickName = "", Notes = "", IsValid = 1, CardNo = "" });
            Assert.True(ba.Reset());
            DB db = new DB();
            Assert.Equal(new[] { "LanteBex", "level-1", "level-2", "level-3" }, Column(db.ExecuteDataTable("select UserName from t_SYS_User"), "UserName").OrderBy(s => s, StringComparer.Ordinal));
            Assert.Equal(5, db.ExecuteScalar("select count(*) from t_SYS_UserGroup"));
            Assert.Equal("level-1", db.ExecuteScalar("select UserGroupNo from t_SYS_UserGroupMapping where UserName = @name", new SqlParameter("@name", "level-1")));
        }

        [Fact]
        public void AFailingApiCallWritesTheErrorLogOfTheDay()
        {
            // A null password is expected to make the call fail internally, return an empty list
            // and write the failure to today's log.
            Assert.Empty(new B_Api().GetAuthByUserAndMenuNo("level-1", null, "M010"));
            string log = AppDomain.CurrentDomain.BaseDirectory + @"Log\SqlError\" + DateTime.Now.ToString("yyyyMM") + @"\" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
            Assert.Contains("B_Api.GetAuthByUserAndMenuNo", File.ReadAllText(log));
        }
    }
}
