/*
 * UI tests that open the library's WinForms screens through the Ui helper, fill and click them,
 * and then compare the message boxes shown and the rows left in the database. They share the
 * seeded accounts and roles (level-1 to level-3, and sa). Some rows added here, such as the clerks
 * role and level-3's fingers, stay in the database afterwards. The user-screen test is one ordered
 * sequence on a single account: add, edit, reset, delete. Each step relies on the grid selection
 * left by the step before it. The fingerprint test simulates finger presses with the AxZKFPEngX
 * control's PlaceFinger.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using AxZKFPEngXControl;
using UserAuthority.BLL;
using UserAuthority.Common;
using UserAuthority.dbHelper;
using UserAuthority.FormsStyle2;
using UserAuthority.Model;
using Xunit;

namespace UserAuthority.Tests
{
    public class UserManagementTests
    {
        /// <summary>
        /// Reads the t_SYS_User row directly, bypassing the forms, and returns null when the
        /// account is absent, which the delete check relies on.
        /// </summary>
        static DataRow Account(string name)
        {
            DataTable dt = new DB().ExecuteDataTable("select * from t_SYS_User where UserName = @name", new SqlParameter("@name", name));
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        /// <summary>
        /// Returns the account name in the first selected row, or null when nothing is selected.
        /// </summary>
        static string Selected(DataGridView grid)
        {
            return grid.SelectedRows.Count > 0 ? grid.SelectedRows[0].Cells["UserName"].Value.ToString() : null;
        }

        [Fact]
        public void UserScreenAddsEditsResetsThePasswordAndDeletesAnAccount()
        {
            frm_User frm = Ui.Open(new frm_User());
            DataGridView grid = Ui.Get<DataGridView>(frm, "dgvUser");
            Assert.Contains(grid.Rows.Cast<DataGridViewRow>(), r => r.Cells["UserName"].Value.ToString() == "level-3");

            // The add item opens the user dialog. The handler fills it in, clicks OK and closes
            // it, while Run answers the message box that OK raises.
            var added = Ui.Run(() => Ui.Get<ToolStripMenuItem>(frm, "tsmiUserAdd").PerformClick(), dialog =>
            {
                Ui.Type(dialog, "txtUserNo", "U-901");
                Ui.Type(dialog, "txtUserName", "clerk");
                Ui.Type(dialog, "txtPassword", "secret");
                Ui.Get<CheckBox>(dialog, "chkIsValid").Checked = true;
                Ui.Get<Button>(dialog, "btnOK").PerformClick();
                dialog.Close();
            });
            // A single message means the dialog raised no validation complaint before saving.
            Assert.Equal(new[] { "新增成功" }, added);
            // After saving, the form is expected to select the new account in the grid.
            Assert.Equal("clerk", Selected(grid));
            Assert.Equal(Mtd.md5("secret"), Account("clerk")["Password"]);

            var edited = Ui.Run(() => Ui.Get<ToolStripMenuItem>(frm, "tsmiUserEdit").PerformClick(), dialog =>
            {
                // Edit mode locks the account name.
                Assert.True(Ui.Get<TextBox>(dialog, "txtUserName").ReadOnly);
                Ui.Type(dialog, "txtUserNickName", "Clerk One");
                Ui.Get<Button>(dialog, "btnOK").PerformClick();
                dialog.Close();
            });
            Assert.Equal(new[] { "编辑成功" }, edited);
            Assert.Equal("clerk", Selected(grid));
            DataRow row = Account("clerk");
            Assert.Equal("Clerk One", row["UserNickName"]);
            // The number and password are not edited here, so they must come through unchanged.
            Assert.Equal("U-901", row["UserNo"]);
            Assert.Equal(Mtd.md5("secret"), row["Password"]);

            // A right-click inside a selection of two rows acts on the clicked one.
            grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells["UserName"].Value.ToString() == "level-3").Selected = true;
            // clicked is the selected row other than the one Selected reports, so the check below
            // shows the edit acts on the right-clicked row and not on SelectedRows[0].
            DataGridViewRow clicked = grid.Rows.Cast<DataGridViewRow>().First(r => r.Selected && r.Cells["UserName"].Value.ToString() != Selected(grid));
            // OnCellMouseDown is invoked by reflection to raise a right-button mouse-down on
            // column 0 of that row, as a real right-click would.
            typeof(DataGridView).GetMethod("OnCellMouseDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(grid, new object[] { new DataGridViewCellMouseEventArgs(0, clicked.Index, 1, 1, new MouseEventArgs(MouseButtons.Right, 1, 1, 1, 0)) });
            string opened = null;
            Ui.Run(() => Ui.Get<ToolStripMenuItem>(frm, "tsmiUserEdit").PerformClick(), dialog => { opened = Ui.Get<TextBox>(dialog, "txtUserName").Text; dialog.Close(); });
            Assert.Equal(clicked.Cells["UserName"].Value.ToString(), opened);
            // The selection is reset to clerk alone so the reset and delete below act on it.
            grid.ClearSelection();
            grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells["UserName"].Value.ToString() == "clerk").Selected = true;

            Assert.Equal(new[] { "密码重设成功" }, Ui.Run(() => Ui.Get<ToolStripMenuItem>(frm, "tsmiUserResetPwd").PerformClick()));
            // The reset stores the md5 of 1234, the same value the seeded level-1 account carries.
            Assert.Equal(Mtd.md5("1234"), Account("clerk")["Password"]);

            // Delete first asks for confirmation, naming the account. Run answers with the first
            // button, so the delete goes ahead and the success message follows.
            Assert.Equal(new[] { "确定删除用户[clerk]?", "删除成功" }, Ui.Run(() => Ui.Get<ToolStripMenuItem>(frm, "tsmiUserDelete").PerformClick()));
            Assert.Null(Account("clerk"));
            // The account must be gone from the grid as well as from the table.
            Assert.DoesNotContain(grid.Rows.Cast<DataGridViewRow>(), r => r.Cells["UserName"].Value.ToString() == "clerk");
            frm.Close();
        }

        [Fact]
        public void UserDialogRefusesNoAccountNoPasswordAndATakenAccount()
        {
            frm_UserAUser frm = Ui.Open(new frm_UserAUser());
            // Each click reports only the first failing check, so filling one field at a time
            // walks through the name, password and taken-name messages in order.
            Assert.Equal(new[] { "请输入登录账号" }, Ui.Click(frm, "btnOK"));
            Ui.Type(frm, "txtUserName", "level-1");
            Assert.Equal(new[] { "请输入密码" }, Ui.Click(frm, "btnOK"));
            Ui.Type(frm, "txtPassword", "x");
            // level-1 is a seeded account, so it is refused as taken.
            Assert.Equal(new[] { "登录账号【level-1】已存在，请重新输入" }, Ui.Click(frm, "btnOK"));
            frm.Close();
        }

        [Fact]
        public void RoleDialogAddsAndEditsARoleAndRefusesNoNumberAndATakenNumber()
        {
            frm_UserAGroup frm = Ui.Open(new frm_UserAGroup());
            string completed = null;
            // AddComplete passes the new role number to the subscriber, and it is read after the
            // successful add.
            frm.AddComplete += no => completed = no;
            Assert.Equal(new[] { "请输入角色编号" }, Ui.Click(frm, "btnOK"));
            Ui.Type(frm, "txtGroupNo", "level-1");
            Ui.Type(frm, "txtGroupNameText", "Clerks");
            // level-1 is also a seeded role number.
            Assert.Equal(new[] { "该角色编号已存在，请重新输入" }, Ui.Click(frm, "btnOK"));
            Ui.Type(frm, "txtGroupNo", "clerks");
            Ui.Get<CheckBox>(frm, "chkIsValid").Checked = true;
            Assert.Equal(new[] { "新增成功" }, Ui.Click(frm, "btnOK"));
            Assert.Equal("clerks", completed);
            frm.Close();

            // Passing a UserGroupModel opens the dialog in edit mode with the number locked.
            frm = Ui.Open(new frm_UserAGroup(new UserGroupModel { GroupNo = "clerks", GroupName = "", GroupNameText = "Clerks", Notes = "", IsValid = 1 }));
            Assert.True(Ui.Get<TextBox>(frm, "txtGroupNo").ReadOnly);
            Ui.Type(frm, "txtGroupNameText", "Senior clerks");
            Assert.Equal(new[] { "编辑成功" }, Ui.Click(frm, "btnOK"));
            frm.Close();
            // The edit is checked through B_User's role list. Single fails if clerks is missing or
            // appears twice.
            DataRow role = new B_User().GetUserGroupNotSa().AsEnumerable().Single(r => r["UserGroupNo"].ToString() == "clerks");
            Assert.Equal("Senior clerks", role["UserGroupNameText"]);
        }

        [Fact]
        public void RolePickerListsTheRolesAndHandsTheDoubleClickedOneOn()
        {
            frm_UserGroupMapping_AddGroup frm = Ui.Open(new frm_UserGroupMapping_AddGroup());
            DataGridView grid = Ui.Get<DataGridView>(frm, "dgvGroup");
            var roles = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["UserGroupNo"].Value.ToString()).ToList();
            Assert.Contains("level-2", roles);
            // The picker leaves out sa.
            Assert.DoesNotContain("sa", roles);

            string chosen = null;
            frm.CompleteChoose += no => chosen = no;
            int index = roles.IndexOf("level-2");
            grid.ClearSelection();
            // level-2's row is selected first, so a header double-click has a selected row it
            // could wrongly pass on.
            grid.Rows[index].Selected = true;
            // A double-click on the header (Mono's grid can't raise it for row -1) chooses nothing.
            typeof(frm_UserGroupMapping_AddGroup).GetMethod("dgvGroup_CellDoubleClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(frm, new object[] { grid, new DataGridViewCellEventArgs(0, -1) });
            Assert.Null(chosen);
            // The real double-click goes through the grid's own event so the form's handler runs
            // as wired. It hands on the role number and sets DialogResult to OK.
            typeof(DataGridView).GetMethod("OnCellDoubleClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(grid, new object[] { new DataGridViewCellEventArgs(0, index) });
            Assert.Equal("level-2", chosen);
            Assert.Equal(DialogResult.OK, frm.DialogResult);
            frm.Close();
        }

        [Fact]
        public void FingerRegisterStoresATemplateAfterTheEnrolPressesAndReportsAnEnrolledFinger()
        {
            int earlier = 0;
            // Stores a level-3 template directly, before the form opens, and writes its id into
            // earlier for the duplicate message checked below.
            new B_User().AddUserFinger(new UserFingerModel { UserNo = "level-3", FingerTemplate = "earlier finger of level-3", Notes = "" }, ref earlier);
            frm_FingerRegister frm = Ui.Open(new frm_FingerRegister("level-3", "level-3"));
            Button register = Ui.Get<Button>(frm, "btnRegister");
            // Lets the message loop run until the register button is enabled before pressing it.
            Ui.WaitFor(() => register.Enabled);
            AxZKFPEngX reader = Ui.Get<AxZKFPEngX>(frm, "axZKFPEngX1");
            Label message = Ui.Get<Label>(frm, "lblMsg");

            // Pressing register starts an enrolment, and each PlaceFinger then counts as one
            // press.
            register.PerformClick();
            var shown = Ui.Run(() =>
            {
                reader.PlaceFinger("finger of level-3");
                // After one press, the label reports one press done and two to go, so this
                // enrolment takes three presses.
                Assert.Equal("已登记1次,需再按指纹2次", message.Text);
                reader.PlaceFinger("finger of level-3");
                reader.PlaceFinger("finger of level-3");
            });
            Assert.Equal(new[] { "登记成功" }, shown);
            DataRow finger = new B_User().GetUserFingers("level-3").AsEnumerable().Single(r => r["FingerTemplate"].ToString() == "finger of level-3");
            // This FingerFPID is the number the duplicate message must name next.
            string fpid = finger["FingerFPID"].ToString();

            register.PerformClick();
            // Enrolling the same finger again is reported as already registered, naming its user
            // and finger number.
            shown = Ui.Run(() => { for (int i = 0; i < Mtd.EnrollCount; i++) reader.PlaceFinger("finger of level-3"); });
            Assert.Equal(new[] { "当前指纹已登记,用户编号[level-3],指纹编号[" + fpid + "]" }, shown);
            // A finger stored before the reader connected is found too.
            register.PerformClick();
            shown = Ui.Run(() => { for (int i = 0; i < Mtd.EnrollCount; i++) reader.PlaceFinger("earlier finger of level-3"); });
            Assert.Equal(new[] { "当前指纹已登记,用户编号[level-3],指纹编号[" + earlier + "]" }, shown);
            // Two rows means the earlier template and the first enrolment; neither duplicate
            // attempt added a row.
            Assert.Equal(2, new B_User().GetUserFingers("level-3").Rows.Count);
            frm.Close();
        }
    }
}
