/*
 * xUnit tests for the two login dialogs, driven through the Ui helper and checked against the
 * signed-in Mtd values. The password tests cover remembering the account and refusing bad input.
 * The finger test enrolls a template with B_User and presses fingers on the reader control through
 * PlaceFinger.
 */
using System.Windows.Forms;
using AxZKFPEngXControl;
using UserAuthority.BLL;
using UserAuthority.Common;
using UserAuthority.FormsStyle2;
using UserAuthority.Model;
using Xunit;

namespace UserAuthority.Tests
{
    public class LoginTests
    {
        [Fact]
        public void PasswordDialogSignsInAndRemembersTheAccount()
        {
            frm_LoginComboBox frm = Ui.Open(new frm_LoginComboBox("level-1"));
            Ui.Type(frm, "txtPassword", "1234");
            // Remember account is on and remember password is off, so reopening with no user name
            // is expected to preset level-1 and leave the password box empty.
            Ui.Get<CheckBox>(frm, "chkRememberUser").Checked = true;
            Ui.Get<CheckBox>(frm, "chkRememberPassword").Checked = false;

            Assert.Empty(Ui.Click(frm, "btnOK"));
            Assert.Equal(DialogResult.OK, frm.DialogResult);
            Assert.Equal("level-1", Mtd.UserName);
            Assert.Equal("level-1", Mtd.UserGroupNo);
            frm.Close();

            frm = Ui.Open(new frm_LoginComboBox(""));
            Assert.Equal("level-1", Ui.Get<ComboBox>(frm, "cboUserName").Text);
            Assert.True(Ui.Get<CheckBox>(frm, "chkRememberUser").Checked);
            Assert.Equal("", Ui.Get<TextBox>(frm, "txtPassword").Text);
            frm.Close();
        }

        [Fact]
        public void PasswordDialogRefusesAWrongPasswordAndAnUnknownAccount()
        {
            frm_LoginComboBox frm = Ui.Open(new frm_LoginComboBox("level-2"));
            // More refusals than the connection pool holds: each must give its connection back.
            for (int i = 0; i < 100; i++) Assert.Throws<System.Exception>(() => new B_Login().ChkLogin("level-2", "wrong", false, false, frm));
            Ui.Type(frm, "txtPassword", "wrong");
            // Ui.Click returns the message texts shown, so each bad input must yield exactly one
            // message and leave the dialog result unset.
            Assert.Equal(new[] { "无效密码！" }, Ui.Click(frm, "btnOK"));
            Ui.Type(frm, "cboUserName", "nobody");
            Assert.Equal(new[] { "用户名不存在！" }, Ui.Click(frm, "btnOK"));
            Assert.Equal(DialogResult.None, frm.DialogResult);
            frm.Close();
        }

        [Fact]
        public void FingerDialogSignsInTheOwnerOfAnEnrolledFingerAndRefusesAnUnknownOne()
        {
            int fpid = 0;
            // The reader control compares template text, so a later PlaceFinger with exactly this
            // text is expected to match this enrolment.
            new B_User().AddUserFinger(new UserFingerModel { UserNo = "level-2", FingerTemplate = "finger of level-2", Notes = "" }, ref fpid);

            // The form loads every enrolled finger into its cache when it opens, so the enrolment
            // has to come first.
            frm_LoginFinger frm = Ui.Open(new frm_LoginFinger());
            AxZKFPEngX reader = Ui.Get<AxZKFPEngX>(frm, "axZKFPEngX1");
            // An unknown finger shows the unregistered message and leaves the dialog open.
            Assert.Equal(new[] { "指纹未登记" }, Ui.Run(() => reader.PlaceFinger("finger of nobody")));
            Assert.Equal(DialogResult.None, frm.DialogResult);

            Assert.Empty(Ui.Run(() => reader.PlaceFinger("finger of level-2")));
            Assert.Equal(DialogResult.OK, frm.DialogResult);
            Assert.Equal("level-2", Mtd.UserName);
            frm.Close();
        }
    }
}
