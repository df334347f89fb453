/*
 * Login dialog with an account combo box and a password box. On load it lists the users from
 * B_Login and fills in any remembered account and password. A user name passed to the constructor
 * overrides the remembered one. OK passes the entered values to B_Login.ChkLogin. When ChkLogin
 * returns true the form sets DialogResult to OK, which closes the modal dialog and lets the caller
 * go on.
 */
using System;
using System.Windows.Forms;
using UserAuthority.BLL;

namespace UserAuthority.FormsStyle2
{
    /// <summary>
    /// 账号密码登录
    /// </summary>
    public partial class frm_LoginComboBox : frm_template
    {
        /// <summary>
        /// 实例化BLL类
        /// </summary>
        B_Login bl = new B_Login();
        /// <summary>
        /// 调用者指定的登录账号
        /// </summary>
        string _UserName = string.Empty;

        public frm_LoginComboBox(string username)
        {
            InitializeComponent();
            _UserName = username;
        }

        private void frm_LoginComboBox_Load(object sender, EventArgs e)
        {
            try
            {
                cboUserName.DisplayMember = "UserName";
                // DisplayMember is set before DataSource so the list shows the UserName column as
                // soon as it is bound.
                cboUserName.DataSource = bl.GetUser();

                string sUser = string.Empty;
                string sPwd = string.Empty;
                // Both values come back by reference and stay empty when nothing was remembered.
                bl.LoadUserAccount(ref sUser, ref sPwd);
                cboUserName.Text = sUser;
                txtPassword.Text = sPwd;
                // The remember boxes start checked exactly when a value was remembered.
                chkRememberUser.Checked = !string.IsNullOrEmpty(sUser);
                chkRememberPassword.Checked = !string.IsNullOrEmpty(sPwd);
                // 调用者指定的账号优先，记住的密码属于其他账号时不填入
                if (!string.IsNullOrWhiteSpace(_UserName) && _UserName != sUser)
                {
                    // The password is cleared because a remembered password belongs to a different
                    // account.
                    cboUserName.Text = _UserName;
                    txtPassword.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 校验账号登录，成功则以OK关闭窗口，失败显示原因
        /// </summary>
        protected void SignIn(string sUser, string sPwd, bool isFingerChk)
        {
            try
            {
                // The form itself and the remember flags go to ChkLogin. On failure this method
                // leaves DialogResult unset, so the dialog stays open.
                if (bl.ChkLogin(sUser, sPwd, chkRememberUser.Checked, chkRememberPassword.Checked, this, isFingerChk))
                {
                    this.DialogResult = DialogResult.OK;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        //确定
        private void btnOK_Click(object sender, EventArgs e)
        {
            // The user name is trimmed but the password is passed exactly as typed.
            SignIn(cboUserName.Text.Trim(), txtPassword.Text, false);
        }
    }
}
