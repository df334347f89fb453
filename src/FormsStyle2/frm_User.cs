/*
 * Shows user accounts from bu.GetUserNotSa in a read-only, whole-row-select grid and runs add,
 * delete, edit and password-reset actions from the grid's right-click menu. On Load the grid is
 * set up and bound. Each action reads the first selected row, then either calls the shared bu
 * object or opens frm_UserAUser as a modal dialog, and refreshes the grid when it succeeds. After
 * an add or edit, the dialog reports a user name back through delegEventCommon, and
 * _AddCompleteUser rebinds the grid and reselects that row. Message texts are looked up by
 * ControlName in the inherited dtLang table, with a built-in Chinese text used when no row
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using UserAuthority.BLL;
using System.Data;

namespace UserAuthority.FormsStyle2
{
    public class frm_User : UserAuthority.FormsStyle2.frm_template
    {
        /// <summary>
        /// Business-layer object shared by binding, deletion and password reset, so every grid
        /// refresh and change goes through the same instance.
        /// </summary>
        private UserAuthority.BLL.B_User bu = new BLL.B_User();

        public frm_User()
        {
            InitializeComponent();
        }

        private void _InitDGV(DataGridView dgv)
        {
            try
            {
                dgv.AllowUserToAddRows = false;
                dgv.AllowUserToResizeRows = false;

                dgv.AutoGenerateColumns = false;
                dgv.BackgroundColor = System.Drawing.Color.White;

                dgv.ReadOnly = true;
                dgv.RowHeadersVisible = false;

                dgv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Wired to this form's Load event in InitializeComponent. The grid is set up before it is
        /// bound, and any error is shown as a message box instead of stopping the load.
        /// </summary>
        private void frm_UserGroupMapping_Load(object sender, EventArgs e)
        {
            try
            {
                this._InitDGV(this.dgvUser);

                this._BindUser();
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.ToString());
            }
        }



        /// <summary>
        /// Replaces the grid's DataSource with a fresh table each time, so rows removed or changed
        /// elsewhere show up only after this call.
        /// </summary>
        private void _BindUser()
        {
            try
            {
                this.dgvUser.AutoGenerateColumns = false;
                string mFormID = (this.Tag == null ? "M038" : this.Tag.ToString().Trim());

                DataTable dt = bu.GetUserNotSa();

                this.dgvUser.DataSource = dt;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Rebinds first so a newly added or edited user is in the grid. Each row up to the match
        /// is deselected and the match is selected. Rows after the match are left as they are, and
        /// if no name matches, every row ends up deselected.
        /// </summary>
        private void _AddCompleteUser(string pUserName)
        {
            _BindUser();
            foreach (DataGridViewRow r in this.dgvUser.Rows)
            {
                r.Selected = false;
                // Both sides are trimmed, so a reported name of "bob " still matches a stored
                // "bob".
                if (r.Cells["UserName"].Value.ToString().Trim() == pUserName.Trim())
                {
                    r.Selected = true;
                    break;
                }
            }
        }

        private ContextMenuStrip cmsUser;
        private ToolStripMenuItem tsmiUserAdd;
        private ToolStripMenuItem tsmiUserDelete;
        private ToolStripMenuItem tsmiUserEdit;
        private ToolStripMenuItem tsmiUserResetPwd;
        /// <summary>
        /// Scratch array of lookup results, reused by every message lookup in the handlers below.
        /// </summary>
        DataRow[] dr = null;
        private void tsmiUserAdd_Click(object sender, EventArgs e)
        {
            try
            {
                frm_UserAUser qfrmUserAUser = new frm_UserAUser();
                // Subscribed before ShowDialog so the handler is in place while the modal dialog
                // runs. Only the first element of the reported array is used, as the user name.
                qfrmUserAUser.delegEventCommon += delegate(string[] p)
                {
                    if (p != null && p.Length != 0)
                    {
                        _AddCompleteUser(p[0]);
                    }
                };
                qfrmUserAUser.ShowDialog();
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.ToString());
            }
        }

        private void tsmiUserDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (dgvUser.SelectedRows.Count < 1)
                {
                    return;
                }
                #region 获取数据库存储控件文本

                // The found ControlText is used as a format string, so it needs a {0} placeholder
                // for the user name.
                dr = this.dtLang.Select("ControlName='W0643'");
                string strMessageBoxText = (dr.Length > 0 ? dr[0]["ControlText"].ToString() : "确定删除用户[{0}]?");
                dr = this.dtLang.Select("ControlName='W0644'");
                string strDelete = (dr.Length > 0 ? dr[0]["ControlText"].ToString() : "删除用户");
                #endregion
                // Answering No stops here and nothing is deleted.
                if (MessageBox.Show(string.Format(strMessageBoxText, this.dgvUser.SelectedRows[0].Cells["UserName"].Value.ToString()), strDelete, MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }
                // The grid is refreshed only on success. On failure the rows stay as they were.
                if (bu.DeleteUser(dgvUser.SelectedRows[0].Cells["UserName"].Value.ToString()))
                {
                    #region 获取数据库存储控件文本

                    dr = this.dtLang.Select("ControlName='W0641'");
                    strMessageBoxText = (dr.Length > 0 ? dr[0]["ControlText"].ToString() : "删除成功");
                    #endregion
                    MessageBox.Show(strMessageBoxText);
                    this._BindUser();
                }
                else
                {
                    #region 获取数据库存储控件文本

                    dr = this.dtLang.Select("ControlName='W0642'");
                    strMessageBoxText = (dr.Length > 0 ? dr[0]["ControlText"].ToString() : "删除失败");
                    #endregion
                    MessageBox.Show(strMessageBoxText);
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.ToString());
            }
        }

        private void tsmiUserEdit_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.dgvUser.SelectedRows.Count < 1)
                {
                    return;
                }

                // Copies the selected row into a model that the edit dialog is opened with.
                UserAuthority.Model.UserModel tUM = new Model.UserModel();
                tUM.UserName = this.dgvUser.SelectedRows[0].Cells["UserName"].Value.ToString();
                tUM.UserNickName = this.dgvUser.SelectedRows[0].Cells["UserNickName"].Value.ToString();
                tUM.Notes = this.dgvUser.SelectedRows[0].Cells["Notes"].Value.ToString();
                // The check-box cell value is turned into text and compared case-insensitively. A
                // value of True gives "true" and stores 1, while False or an empty cell stores 0.
                tUM.IsValid = (this.dgvUser.SelectedRows[0].Cells["IsValid"].Value.ToString().ToLower().Equals("true") ? 1 : 0);
                // A null card cell becomes an empty string. Any other value is trimmed.
                tUM.CardNo = this.dgvUser.SelectedRows[0].Cells["CardNo"].Value == null ? "" : this.dgvUser.SelectedRows[0].Cells["CardNo"].Value.ToString().Trim();
                frm_UserAUser qfrmUserAUser = new frm_UserAUser(tUM);

                qfrmUserAUser.delegEventCommon += delegate(string[] p)
                {
                    if (p != null && p.Length != 0)
                    {
                        _AddCompleteUser(p[0]);
                    }
                };
                qfrmUserAUser.ShowDialog();
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.ToString());
            }
        }

        private void tsmiUserResetPwd_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.dgvUser.SelectedRows.Count < 1)
                {
                    return;
                }

                // The fixed reset password matches the menu text. It is passed through
                // Common.Mtd.md5 before being handed to ResetPassword.
                string pPassword = "1234";
                string pUserName = this.dgvUser.SelectedRows[0].Cells["UserName"].Value.ToString().Trim();
                if (this.bu.ResetPassword(pUserName, Common.Mtd.md5(pPassword)))
                {
                    #region 获取数据库存储控件文本

                    dr = this.dtLang.Select("ControlName='W0645'");
                    string strMessageBoxText = (dr.Length > 0 ? dr[0]["ControlText"].ToString() : "密码重设成功");
                    #endregion
                    MessageBox.Show(strMessageBoxText);
                    // Rebinds and reselects the same user, so the selection stays on the row that
                    // was reset.
                    this._AddCompleteUser(pUserName);
                }
                else
                {
                    #region 获取数据库存储控件文本

                    dr = this.dtLang.Select("ControlName='W0646'");
                    string strMessageBoxText = (dr.Length > 0 ? dr[0]["ControlText"].ToString() : "重设密码失败");
                    #endregion
                    MessageBox.Show(strMessageBoxText);
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.ToString());
            }
        }


        private void dgvUser_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                // Only the right button changes the selection. Left clicks keep the grid's normal
                // selection behaviour.
                if (e.Button == MouseButtons.Right)
                {
                    // A negative index means the click hit a header, which leaves the selection
                    // unchanged.
                    if (e.RowIndex < 0 || e.ColumnIndex < 0)
                    {
                        return;
                    }

                    // The menu acts on one row, so a right-click inside a selection of several rows
                    // narrows it to the clicked row; a single selected row stays as it is.
                    if (!this.dgvUser.Rows[e.RowIndex].Selected || this.dgvUser.SelectedRows.Count > 1)
                    {
                        this.dgvUser.ClearSelection();
                        this.dgvUser.Rows[e.RowIndex].Selected = true;
                    }

                    // The current cell follows the single selected row.
                    if (this.dgvUser.SelectedRows.Count == 1)
                    {
                        this.dgvUser.CurrentCell = this.dgvUser.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    }
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.ToString());
            }
        }

        /// <summary>
        /// The handlers look up cells by these column names, and the columns bind to table fields
        /// of the same names, so renaming a column or a table field breaks the lookups.
        /// </summary>
        private System.Windows.Forms.DataGridView dgvUser;
        private System.Windows.Forms.DataGridViewTextBoxColumn UserName;
        private System.Windows.Forms.DataGridViewTextBoxColumn UserNickName;
        private System.Windows.Forms.DataGridViewTextBoxColumn Notes;
        private System.Windows.Forms.DataGridViewTextBoxColumn CreateTime;
        private System.Windows.Forms.DataGridViewCheckBoxColumn IsValid;
        private System.Windows.Forms.DataGridViewTextBoxColumn CardNo; //卡号
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // components holds the context menu, so it is disposed together with the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.dgvUser = new System.Windows.Forms.DataGridView();
            this.UserName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.UserNickName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Notes = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CreateTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IsValid = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.CardNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cmsUser = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiUserAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiUserDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiUserEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiUserResetPwd = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.dtLang)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvUser)).BeginInit();
            this.cmsUser.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvUser
            // 
            this.dgvUser.BackgroundColor = System.Drawing.Color.White;
            this.dgvUser.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvUser.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.UserName,
            this.UserNickName,
            this.Notes,
            this.CreateTime,
            this.IsValid,
            this.CardNo});
            this.dgvUser.ContextMenuStrip = this.cmsUser;
            this.dgvUser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvUser.Location = new System.Drawing.Point(0, 25);
            this.dgvUser.Name = "dgvUser";
            this.dgvUser.RowTemplate.Height = 23;
            this.dgvUser.Size = new System.Drawing.Size(685, 425);
            this.dgvUser.TabIndex = 0;
            this.dgvUser.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvUser_CellMouseDown);
            // 
            // UserName
            // 
            this.UserName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.UserName.DataPropertyName = "UserName";
            this.UserName.HeaderText = "登录账号";
            this.UserName.Name = "UserName";
            this.UserName.Width = 120;
            // 
            // UserNickName
            // 
            this.UserNickName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.UserNickName.DataPropertyName = "UserNickName";
            this.UserNickName.HeaderText = "用户名";
            this.UserNickName.Name = "UserNickName";
            this.UserNickName.Width = 120;
            // 
            // Notes
            // 
            this.Notes.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.Notes.DataPropertyName = "Notes";
            this.Notes.HeaderText = "备注";
            this.Notes.Name = "Notes";
            this.Notes.Width = 120;
            // 
            // CreateTime
            // 
            this.CreateTime.DataPropertyName = "CreateTime";
            this.CreateTime.HeaderText = "创建时间";
            this.CreateTime.Name = "CreateTime";
            // 
            // IsValid
            // 
            this.IsValid.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.IsValid.DataPropertyName = "IsValid";
            this.IsValid.HeaderText = "是否有效";
            this.IsValid.Name = "IsValid";
            this.IsValid.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.IsValid.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.IsValid.Width = 90;
            // 
            // CardNo
            // 
            this.CardNo.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.CardNo.DataPropertyName = "CardNo";
            this.CardNo.HeaderText = "卡号";
            this.CardNo.Name = "CardNo";
            this.CardNo.Width = 120;
            // 
            // cmsUser
            // 
            this.cmsUser.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiUserAdd,
            this.tsmiUserDelete,
            this.tsmiUserEdit,
            this.tsmiUserResetPwd});
            this.cmsUser.Name = "cmsUser";
            this.cmsUser.Size = new System.Drawing.Size(201, 92);
            // 
            // tsmiUserAdd
            // 
            this.tsmiUserAdd.Name = "tsmiUserAdd";
            this.tsmiUserAdd.Size = new System.Drawing.Size(200, 22);
            this.tsmiUserAdd.Text = "新增";
            this.tsmiUserAdd.Click += new System.EventHandler(this.tsmiUserAdd_Click);
            // 
            // tsmiUserDelete
            // 
            this.tsmiUserDelete.Name = "tsmiUserDelete";
            this.tsmiUserDelete.Size = new System.Drawing.Size(200, 22);
            this.tsmiUserDelete.Text = "删除";
            this.tsmiUserDelete.Click += new System.EventHandler(this.tsmiUserDelete_Click);
            // 
            // tsmiUserEdit
            // 
            this.tsmiUserEdit.Name = "tsmiUserEdit";
            this.tsmiUserEdit.Size = new System.Drawing.Size(200, 22);
            this.tsmiUserEdit.Text = "修改";
            this.tsmiUserEdit.Click += new System.EventHandler(this.tsmiUserEdit_Click);
            // 
            // tsmiUserResetPwd
            // 
            this.tsmiUserResetPwd.Name = "tsmiUserResetPwd";
            this.tsmiUserResetPwd.Size = new System.Drawing.Size(200, 22);
            this.tsmiUserResetPwd.Text = "重设密码（设为1234）";
            this.tsmiUserResetPwd.Click += new System.EventHandler(this.tsmiUserResetPwd_Click);
            // 
            // frm_User
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(685, 450);
            this.Controls.Add(this.dgvUser);
            this.Name = "frm_User";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "用户管理";
            this.Load += new System.EventHandler(this.frm_UserGroupMapping_Load);
            this.Controls.SetChildIndex(this.dgvUser, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dtLang)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvUser)).EndInit();
            this.cmsUser.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
