/*
 * xUnit tests that open real forms through the Ui helper and check their language, font and size
 * settings. The language test creates the two word tables, exports them with SaveXmlFile to the
 * files Mtd names, and opens forms under en-US and zh-CN. It then deletes those files in a finally
 * block, so later forms fall back to their built-in text. The font and size tests share the INI
 * file at frm_template.path: one form writes a value there, and the next form opened is expected
 * to start with it.
 */
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using UserAuthority.Common;
using UserAuthority.DAL;
using UserAuthority.dbHelper;
using UserAuthority.FormsStyle2;
using Xunit;

namespace UserAuthority.Tests
{
    public class FormTests
    {
        static void Insert(DB db, string table, params string[] values)
        {
            SqlParameter[] parms = new SqlParameter[values.Length];
            for (int i = 0; i < values.Length; i++) parms[i] = new SqlParameter("@p" + i, values[i]);
            db.ExecuteNonQuery("insert into AMMWS_Language.dbo." + table + " values (@p0, @p1, @p2" + (values.Length > 3 ? ", @p3)" : ")"), parms);
        }

        [Fact]
        public void ExportedLanguageFilesTranslateTheFormAndItsMessages()
        {
            new D_Login();
            DB db = new DB();
            db.ExecuteNonQuery("create table AMMWS_Language.dbo.t_SYS_FormWordMapping (WeighingType nvarchar(50), FormName nvarchar(100), ControlName nvarchar(100), WordCode nvarchar(50))");
            db.ExecuteNonQuery("create table AMMWS_Language.dbo.t_SYS_MultiLanguageWords (WordCode nvarchar(50), LanguageCode nvarchar(10), LanguageText nvarchar(200))");
            Insert(db, "t_SYS_FormWordMapping", "1", "frm_UserAUser", "lblUserName", "W9001");
            Insert(db, "t_SYS_FormWordMapping", "1", "frm_UserAUser", "btnOK", "W9002");
            // W0657 is mapped as if it were a control name; the form is expected to show this word
            // as its message when OK is clicked on the empty form.
            Insert(db, "t_SYS_FormWordMapping", "1", "frm_UserAUser", "W0657", "W9003");
            Insert(db, "t_SYS_FormWordMapping", "1", "frm_User", "tsmiUserAdd", "W9004");
            // A verbatim string, so the stored text holds a literal backslash-r-backslash-n; the
            // label is still expected to show a real line break, which means translation turns
            // that sequence into CR LF.
            Insert(db, "t_SYS_MultiLanguageWords", "W9001", "en-US", @"Your\r\naccount");
            Insert(db, "t_SYS_MultiLanguageWords", "W9001", "zh-CN", "账号");
            Insert(db, "t_SYS_MultiLanguageWords", "W9002", "en-US", "OK");
            Insert(db, "t_SYS_MultiLanguageWords", "W9002", "zh-CN", "确认");
            Insert(db, "t_SYS_MultiLanguageWords", "W9003", "en-US", "Please enter the account");
            Insert(db, "t_SYS_MultiLanguageWords", "W9004", "en-US", "Add");

            new D_MultiLanguage().SaveXmlFile(Mtd.filePathMapping, Mtd.filePathWordBank);
            try
            {
                Mtd.Language = "en-US";
                frm_UserAUser frm = Ui.Open(new frm_UserAUser());
                Assert.Equal("Your\r\naccount", Ui.Get<Label>(frm, "lblUserName").Text);
                Assert.Equal("OK", Ui.Get<Button>(frm, "btnOK").Text);
                Assert.Equal(new[] { "Please enter the account" }, Ui.Click(frm, "btnOK"));
                frm.Close();
                frm_User users = new frm_User();  // a context menu with a separator is translated too
                Ui.Get<ContextMenuStrip>(users, "cmsUser").Items.Insert(0, new ToolStripSeparator());
                Assert.Empty(Ui.Run(() => Ui.Open(users)));
                Assert.Equal("Add", Ui.Get<ToolStripMenuItem>(users, "tsmiUserAdd").Text);
                users.Close();

                Mtd.Language = "zh-CN";
                frm = Ui.Open(new frm_UserAUser());
                Assert.Equal("账号", Ui.Get<Label>(frm, "lblUserName").Text);
                Assert.Equal("确认", Ui.Get<Button>(frm, "btnOK").Text);
                frm.Close();
            }
            finally
            {
                Mtd.Language = "zh-CN";
                File.Delete(Mtd.filePathMapping);
                File.Delete(Mtd.filePathWordBank);
            }

            // With the exported files deleted, the form keeps its built-in label text and dtLang
            // has no row for W0657.
            frm_UserAUser untranslated = Ui.Open(new frm_UserAUser());
            Assert.Equal("用户账号", Ui.Get<Label>(untranslated, "lblUserName").Text);
            Assert.Empty(untranslated.dtLang.Select("ControlName='W0657'"));
            untranslated.Close();
        }

        [Fact]
        public void FontButtonsResizeTheControlsAndTheNextFormStartsAtTheStoredSize()
        {
            // Deleting the INI file first means that only the 12 written next decides the starting
            // font.
            File.Delete(frm_template.path);
            INIHelper.Write("Form", "FontSize", "12", frm_template.path);
            frm_UserAGroup frm = Ui.Open(new frm_UserAGroup());
            Assert.Equal(12f, Ui.Get<Label>(frm, "lblUserGroupNo").Font.Size);
            // Each Add click is expected to raise the font by one point and store the new size;
            // Del lowers it by one point.
            Ui.Get<ToolStripLabel>(frm, "toolStripAdd").PerformClick();
            Assert.Equal(13f, Ui.Get<Label>(frm, "lblUserGroupNo").Font.Size);
            Assert.Equal("13", INIHelper.Read("Form", "FontSize", frm_template.path));
            frm.Close();

            frm = Ui.Open(new frm_UserAGroup());
            Assert.Equal(13f, Ui.Get<TextBox>(frm, "txtGroupNo").Font.Size);
            Ui.Get<ToolStripLabel>(frm, "toolStripDel").PerformClick();
            Assert.Equal(12f, Ui.Get<TextBox>(frm, "txtGroupNo").Font.Size);
            Assert.Equal("12", INIHelper.Read("Form", "FontSize", frm_template.path));
            frm.Close();
        }

        [Fact]
        public void AResizedFormsSizeIsStoredUnderItsNameAndRestored()
        {
            frm_UserAUser frm = Ui.Open(new frm_UserAUser());
            frm.Size = new Size(520, 330);
            // The size is stored in a section named after the form, under the key spelled Heigth;
            // the test polls until 330 is stored before it closes the form.
            Ui.WaitFor(() => INIHelper.Read("frm_UserAUser", "Heigth", frm_template.path) == "330");
            frm.Close();

            frm = Ui.Open(new frm_UserAUser());
            Assert.Equal(new Size(520, 330), frm.Size);
            frm.Close();
        }
    }
}
