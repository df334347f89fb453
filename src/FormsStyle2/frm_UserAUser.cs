/*
 * Dialog that adds a login user or edits one: with no UserModel it adds, with one it edits. In
 * edit mode the load handler locks the number and account boxes, copies the other fields and
 * leaves the password box empty. On OK the inputs are trimmed and checked in order: account
 * present, password present when adding, account not already taken. They are then packed into a
 * new UserModel, with the password passed through Mtd.md5 unless an edit left it blank, and sent
 * to AddUser or UpdateUser on B_User. Message texts come from dtLang by ControlName with built-in
 * fallbacks. Each successful save calls DoDelegEventCommon with the account name.
 */
using System;
using System.Data;
using System.Windows.Forms;
using UserAuthority.BLL;
using UserAuthority.Common;
using UserAuthority.Model;

namespace UserAuthority.FormsStyle2
{
    public partial class frm_UserAUser : frm_template
    {
        /// <summary>
        /// 实例化BLL类
        /// </summary>
        B_User bu = new B_User();
        /// <summary>
        /// 用户对象
        /// </summary>
        UserModel _UserMdl = null;


        /// <summary>
        /// 语言表
        /// </summary>
        DataRow[] dr = null;
        /// <summary>
        /// Add mode: _UserMdl stays null, so the designer's add title, empty boxes and ticked box
        /// remain.
        /// </summary>
        public frm_UserAUser()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Edit mode: pUm supplies the starting values and the original account name for the
        /// duplicate check; saves build a separate model, so pUm is not changed.
        /// </summary>
        public frm_UserAUser(UserModel pUm)
        {
            InitializeComponent();
            _UserMdl = pUm;
        }

        private void frm_UserAUser_Load(object sender, EventArgs e)
        {
            try
            {
                if (_UserMdl != null)
                {
                    // The shared dr field is overwritten by each lookup; with no matching row the
                    // literal after the colon is used.
                    dr = dtLang.Select("ControlName='W0655'");      //edit user
                    string s_EditUser = dr.Length > 0 ? dr[0]["ControlText"].ToString()
                                                    : "编辑用户";
                    this.Text = s_EditUser;
                    // txtUserNo is hidden by the designer; it carries the edited user's number
                    // into the saved model, and nothing in this form fills it in add mode.
                    txtUserNo.Text = _UserMdl.UserNo;
                    txtUserNo.ReadOnly = true;
                    // The account is locked while editing, so btnOK_Click normally sees the
                    // unchanged name and skips the existence lookup.
                    txtUserName.ReadOnly = true;
                    txtUserName.Text = _UserMdl.UserName;
                    txtUserNickName.Text = _UserMdl.UserNickName;
                    txtNotes.Text = _UserMdl.Notes;
                    //如果是编辑，则不回填密码，清空文本框
                    txtPassword.Text = "";
                    txtCardNo.Text = _UserMdl.CardNo;
                    // Only IsValid == 1 ticks the box; any other stored value shows unticked and
                    // is saved back as 0.
                    chkIsValid.Checked = _UserMdl.IsValid == 1;
                }
            }
            catch (Exception ex)
            {
                // A failure part-way through leaves the fields filled so far and shows the full
                // exception text.
                MessageBox.Show(ex.ToString());
            }
        }

        //确定
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Every input is trimmed once here; the emptiness checks below test these trimmed
                // values, so an account of only spaces is rejected.
                string userno = txtUserNo.Text.Trim();
                string username = txtUserName.Text.Trim();
                string password = txtPassword.Text.Trim();
                string usernickname = txtUserNickName.Text.Trim();
                string notes = txtNotes.Text.Trim();

                if (string.IsNullOrEmpty(username))
                {
                    dr = dtLang.Select("ControlName='W0657'");          //input userName
                    string s_Input = dr.Length > 0 ? dr[0]["ControlText"].ToString()
                                                   : "请输入登录账号";
                    MessageBox.Show(s_Input);
                    txtUserName.Focus();
                    return;
                }
                else if (string.IsNullOrEmpty(password) && _UserMdl == null)
                {
                    // A password is required only when adding; in edit mode a blank box is allowed
                    // and handled when the model is built.
                    dr = dtLang.Select("ControlName='W0658'");          //input password
                    string s_Pass = dr.Length > 0 ? dr[0]["ControlText"].ToString()
                                                   : "请输入密码";
                    MessageBox.Show(s_Pass);
                    txtPassword.Focus();
                    return;
                }
                else if ((_UserMdl == null && bu.CheckUserNameIfExists(username))
                    || (_UserMdl != null && username != _UserMdl.UserName && bu.CheckUserNameIfExists(username)))
                {
                    // Add mode always queries B_User. Edit mode queries only when the trimmed name
                    // differs from the loaded one; editing "alice" and keeping "alice" does no
                    // lookup.
                    dr = dtLang.Select("ControlName='W0660'");      //loginName input again
                    string sC_LongName = dr.Length > 0 ? dr[0]["ControlText"].ToString()
                                                   : "登录账号【{0}】已存在，请重新输入";
                    // The fallback text has a {0} slot that string.Format fills with the trimmed
                    // account name.
                    MessageBox.Show(string.Format(sC_LongName, username));
                    txtUserName.SelectAll();
                    txtUserName.Focus();
                    return;
                }
                else
                {
                    // Only the fields below are set; the password is decided separately depending
                    // on mode.
                    UserModel um = new UserModel();
                    um.UserNo = userno;
                    um.UserName = username;
                    um.UserNickName = usernickname;
                    um.Notes = notes;
                    um.IsValid = chkIsValid.Checked ? 1 : 0;
                    um.CardNo = txtCardNo.Text.Trim();

                    // In add mode the first operand is false, so the password is always hashed,
                    // and the check above has already ensured it is not empty. An edit with a
                    // blank box sends an empty Password instead of a hashed one.
                    if (_UserMdl != null && string.IsNullOrWhiteSpace(password))
                    {
                        //没有修改密码
                        um.Password = "";
                    }
                    else
                    {
                        //修改了密码
                        um.Password = Mtd.md5(password);
                    }

                    // The same null test as the load handler picks insert or update.
                    if (_UserMdl == null)
                    {
                        if (bu.AddUser(um))
                        {
                            dr = dtLang.Select("ControlName='W0651'");     //add success
                            string s_AddSucc = dr.Length > 0 ? dr[0]["ControlText"].ToString()
                                                    : "新增成功";                         
                            MessageBox.Show(s_AddSucc);
                            // The account name, not the number, is passed as a one-element array,
                            // and only after a successful save once the message is closed.
                            DoDelegEventCommon(new string[] { username });
                        }
                        else
                        {
                            dr = dtLang.Select("ControlName='W0652'");  // add fail
                            string s_AddFail = dr.Length > 0 ? dr[0]["ControlText"].ToString()
                                                    : "新增失败";                         
                            // On failure nothing further happens, and the form stays open with the
                            // input for another try.
                            MessageBox.Show(s_AddFail);
                        }
                    }
                    else
                    {
                        if (bu.UpdateUser(um))
                        {
                            dr = dtLang.Select("ControlName='W0653'");     //edit success
                            string s_EditSucc = dr.Length > 0 ? dr[0]["ControlText"].ToString()
                                                    : "编辑成功";
                            MessageBox.Show(s_EditSucc);
                            // A successful update sends the same notification as an add, so
                            // receivers cannot tell the two apart from it.
                            DoDelegEventCommon(new string[] { username });
                        }
                        else
                        {
                            dr = dtLang.Select("ControlName='W0654'");              //edit fail
                            string s_EditFail = dr.Length > 0 ? dr[0]["ControlText"].ToString()
                                                    : "编辑失败";
                            MessageBox.Show(s_EditFail);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from B_User, Mtd.md5, the lookups or string.Format end here and are
                // shown in full; the form stays open.
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
