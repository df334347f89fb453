/*
 * Dialog that adds a user group or edits an existing one; which mode it is in depends only on
 * whether a UserGroupModel was passed to the constructor. On load, edit mode retitles the form and
 * copies the model into the boxes. On OK the boxes are checked in a fixed order, packed into a new
 * UserGroupModel and sent to AddGroup or UpdateGroup on B_User. Each message is looked up in
 * dtLang by ControlName and read from ControlText, with built-in text used when no row matches. A
 * successful save raises AddComplete with the trimmed group number.
 */
using System;
using System.Data;
using System.Windows.Forms;
using UserAuthority.BLL;
using UserAuthority.Model;

namespace UserAuthority.FormsStyle2
{
    public partial class frm_UserAGroup : frm_template
    {
        //委托
        public delegate void DelegAddComplete(string pGroupNo);
        //事件
        public event DelegAddComplete AddComplete;

        /// <summary>
        /// 实例化BLL类
        /// </summary>
        B_User bu = new B_User();
        /// <summary>
        /// 角色对象
        /// </summary>
        UserGroupModel _UserGroupMdl = null;//角色对象


        /// <summary>
        /// 语言表
        /// </summary>
        DataRow[] dr = null;

        /// <summary>
        /// Add mode: _UserGroupMdl stays null, so the designer defaults stay in place (add title,
        /// empty boxes, box ticked) and OK performs an insert.
        /// </summary>
        public frm_UserAGroup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Edit mode: pUgm only marks the mode and supplies the starting values; a save builds a
        /// separate model and never changes pUgm.
        /// </summary>
        public frm_UserAGroup(UserGroupModel pUgm)
        {
            InitializeComponent();
            _UserGroupMdl = pUgm;
        }

        private void frm_UserAGroup_Load(object sender, EventArgs e)
        {
            try
            {
                if (_UserGroupMdl != null)
                {
                    // Each lookup overwrites the shared dr field; with no matching row the literal
                    // after the colon is shown instead.
                    dr = dtLang.Select("ControlName='W0647'");              //edit
                    string s_EditGroup = dr.Length > 0 ? dr[0]["ControlText"].ToString()
                                                        : "编辑角色";
                    this.Text = s_EditGroup;
                    txtGroupNo.Text = _UserGroupMdl.GroupNo;
                    // The number identifies the group being edited, so it is locked; for the same
                    // reason btnOK_Click skips the duplicate-number check in edit mode.
                    txtGroupNo.ReadOnly = true;
                    txtGroupName.Focus();
                    // txtGroupName is hidden by the designer, yet it is filled here and read back
                    // on save, so GroupName goes through an edit trimmed but otherwise as loaded.
                    txtGroupName.Text = _UserGroupMdl.GroupName;
                    txtGroupNameText.Text = _UserGroupMdl.GroupNameText;
                    txtNotes.Text = _UserGroupMdl.Notes;
                    // Only IsValid == 1 ticks the box; any other value, e.g. 2, shows unticked and
                    // is saved back as 0.
                    chkIsValid.Checked = _UserGroupMdl.IsValid == 1;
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
                // The checks form one else-if chain, so only the first failing rule is reported;
                // whitespace-only input such as three spaces counts as empty.
                if (string.IsNullOrWhiteSpace(txtGroupNo.Text))
                {
                    dr = dtLang.Select("ControlName='W0648'");                  //input groupNo
                    string s_GroupNo = dr.Length > 0 ? dr[0]["ControlText"].ToString()
                                                    : "请输入角色编号";
                    MessageBox.Show(s_GroupNo);
                    txtGroupNo.Focus();
                    return;
                }
                else if (string.IsNullOrWhiteSpace(txtGroupNameText.Text))
                {
                    dr = dtLang.Select("ControlName='W0649'");              //input groupName
                    string s_GroupName = dr.Length > 0 ? dr[0]["ControlText"].ToString()
                                                    : "请输入角色名称";
                    MessageBox.Show(s_GroupName);
                    txtGroupNameText.Focus();
                    return;
                }
                else if (_UserGroupMdl == null && bu.CheckGroupNoIfExists(txtGroupNo.Text.Trim()))
                {
                    // Reached only in add mode: the && short-circuits, so CheckGroupNoIfExists is
                    // never called while editing. The trimmed number is what gets checked, the
                    // same value AddGroup receives.
                    dr = dtLang.Select("ControlName='W0650'");          //agian input
                    string s_Cgroup = dr.Length > 0 ? dr[0]["ControlText"].ToString()
                                                    : "该角色编号已存在，请重新输入";
                    MessageBox.Show(s_Cgroup);
                    // Selecting the whole entry lets the user type over the duplicate number at
                    // once.
                    txtGroupNo.SelectAll();
                    txtGroupNo.Focus();
                    return;
                }
                else
                {
                    // Every box is trimmed here, matching the whitespace tests above, so no value
                    // that passed them is stored empty.
                    UserGroupModel ugm = new UserGroupModel();
                    ugm.GroupNo = txtGroupNo.Text.Trim();
                    ugm.GroupName = txtGroupName.Text.Trim();
                    ugm.GroupNameText = txtGroupNameText.Text.Trim();
                    ugm.Notes = txtNotes.Text.Trim();
                    // Stored as 1 or 0, the same flag the load handler turns back into the tick.
                    ugm.IsValid = chkIsValid.Checked ? 1 : 0;

                    // The same null test that set the form's mode picks insert or update.
                    if (_UserGroupMdl == null)
                    {
                        if (bu.AddGroup(ugm))
                        {
                            dr = dtLang.Select("ControlName='W0651'");     //add success
                            string s_AddSucc = dr.Length > 0 ? dr[0]["ControlText"].ToString()
                                                    : "新增成功";
                            MessageBox.Show(s_AddSucc);

                            // Subscribers are optional. The event fires only after the success
                            // message is closed, because MessageBox.Show blocks, and this handler
                            // itself neither closes the form nor sets DialogResult.
                            if (AddComplete != null)
                            {
                                AddComplete(txtGroupNo.Text.Trim());
                            }
                        }
                        else
                        {
                            dr = dtLang.Select("ControlName='W0652'");  // add fail
                            string s_AddFail = dr.Length > 0 ? dr[0]["ControlText"].ToString()
                                                    : "新增失败";                            
                            MessageBox.Show(s_AddFail);                            
                            // Returning keeps the form open with the input intact so the user can
                            // retry.
                            return;
                        }
                    }
                    else
                    {
                        if (bu.UpdateGroup(ugm))
                        {
                            dr = dtLang.Select("ControlName='W0653'");     //edit success
                            string s_EditSucc = dr.Length > 0 ? dr[0]["ControlText"].ToString()
                                                    : "编辑成功";
                            MessageBox.Show(s_EditSucc);

                            // An update raises the same AddComplete event as an add, so the event
                            // alone does not tell subscribers which one happened.
                            if (AddComplete != null)
                            {
                                AddComplete(txtGroupNo.Text.Trim());
                            }
                        }
                        else
                        {
                            dr = dtLang.Select("ControlName='W0654'");              //edit fail
                            string s_EditFail = dr.Length > 0 ? dr[0]["ControlText"].ToString()
                                                    : "编辑失败";
                            MessageBox.Show(s_EditFail);
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from B_User, the lookups or an AddComplete subscriber end here and
                // are shown in full; the form stays open.
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
