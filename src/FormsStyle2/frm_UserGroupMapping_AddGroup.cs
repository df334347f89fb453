/*
 * Lets the user pick one user group from the list returned by bu.GetUserGroupNotSa, shown in a
 * read-only, whole-row-select grid. The grid is set up in the constructor and filled on Load.
 * Double-clicking a data row raises CompleteChoose with that row's UserGroupNo and then sets
 * DialogResult to OK. The caller must subscribe to CompleteChoose before the double-click: with no
 * subscriber, nothing is reported and the form stays open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using UserAuthority.BLL;
using UserAuthority.Common;
using System.Data;
using System.Drawing;

namespace UserAuthority.FormsStyle2
{
    public class frm_UserGroupMapping_AddGroup : frm_template
    {
        /// <summary>
        /// Receives the chosen group number as text, taken from the UserGroupNo cell.
        /// </summary>
        public delegate void DelegCompleteChoose(string pUserGroupNo);
        public event DelegCompleteChoose CompleteChoose;

        private UserAuthority.BLL.B_User bu = new BLL.B_User();

        /// <summary>
        /// _InitDGV has to run after InitializeComponent, because dgvGroup is only created there.
        /// </summary>
        public frm_UserGroupMapping_AddGroup()
        {
            InitializeComponent();

            this._InitDGV(this.dgvGroup);
        }

        private void frm_UserGroupMapping_AddGroup_Load(object sender, EventArgs e)
        {
            try
            {
                _BindGroup();
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.ToString());
            }
        }

        /// <summary>
        /// Binding uses the designer columns only. Each call replaces the DataSource with a fresh
        /// table.
        /// </summary>
        private void _BindGroup()
        {
            try
            {
                string mFormID = (this.Tag == null ? "M035" : this.Tag.ToString().Trim());
                DataTable dt = bu.GetUserGroupNotSa();
                this.dgvGroup.AutoGenerateColumns = false;
                this.dgvGroup.DataSource = dt;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Also centres the form on screen, which is why it changes the form as well as the grid.
        /// </summary>
        private void _InitDGV(DataGridView dgv)
        {
            try
            {
                dgv.Dock = DockStyle.Fill;
                dgv.AllowUserToAddRows = false;
                dgv.AllowUserToResizeRows = false;

                dgv.AutoGenerateColumns = false;
                dgv.BackgroundColor = System.Drawing.Color.White;

                dgv.ReadOnly = true;
                dgv.RowHeadersVisible = false;

                dgv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

                this.StartPosition = FormStartPosition.CenterScreen;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the selected row. With whole-row selection this is the row that was
        /// double-clicked; a double-click on the header (row index -1) chooses nothing.
        /// </summary>
        private void dgvGroup_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.RowIndex < 0 || this.dgvGroup.SelectedRows.Count < 1)
                {
                    return;
                }
                // Without a subscriber the double-click is ignored and the dialog does not close.
                if (this.CompleteChoose != null)
                {
                    // The handler runs while this form is still open, before DialogResult is set.
                    this.CompleteChoose(this.dgvGroup.SelectedRows[0].Cells["UserGroupNo"].Value.ToString());
                    // Setting DialogResult closes a form shown with ShowDialog and returns OK to
                    // the caller.
                    DialogResult = DialogResult.OK;
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.ToString());
            }
        }

        /// <summary>
        /// The double-click handler reads the cell by the column name UserGroupNo, so that name
        /// must stay in step with the designer.
        /// </summary>
        private System.Windows.Forms.DataGridView dgvGroup;
        private System.Windows.Forms.DataGridViewTextBoxColumn UserGroupNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn UserGroupNameText;
        private System.Windows.Forms.DataGridViewTextBoxColumn Notes;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only when called from Dispose rather than from a
            // finalizer, then lets the base form release its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.dgvGroup = new System.Windows.Forms.DataGridView();
            this.UserGroupNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.UserGroupNameText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Notes = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dtLang)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvGroup)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvGroup
            // 
            this.dgvGroup.AllowUserToAddRows = false;
            this.dgvGroup.AllowUserToResizeRows = false;
            this.dgvGroup.BackgroundColor = System.Drawing.Color.White;
            this.dgvGroup.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvGroup.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.UserGroupNo,
            this.UserGroupNameText,
            this.Notes});
            this.dgvGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvGroup.Location = new System.Drawing.Point(0, 25);
            this.dgvGroup.Name = "dgvGroup";
            this.dgvGroup.RowHeadersVisible = false;
            this.dgvGroup.RowTemplate.Height = 23;
            this.dgvGroup.Size = new System.Drawing.Size(359, 344);
            this.dgvGroup.TabIndex = 0;
            this.dgvGroup.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvGroup_CellDoubleClick);
            // 
            // UserGroupNo
            // 
            this.UserGroupNo.DataPropertyName = "UserGroupNo";
            this.UserGroupNo.HeaderText = "用户组编号";
            this.UserGroupNo.Name = "UserGroupNo";
            // 
            // UserGroupNameText
            // 
            this.UserGroupNameText.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.UserGroupNameText.DataPropertyName = "UserGroupNameText";
            this.UserGroupNameText.HeaderText = "用户组名称";
            this.UserGroupNameText.Name = "UserGroupNameText";
            this.UserGroupNameText.Width = 120;
            // 
            // Notes
            // 
            this.Notes.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.Notes.DataPropertyName = "Notes";
            this.Notes.HeaderText = "备注";
            this.Notes.Name = "Notes";
            this.Notes.Width = 150;
            // 
            // frm_UserGroupMapping_AddGroup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(359, 369);
            this.Controls.Add(this.dgvGroup);
            this.Name = "frm_UserGroupMapping_AddGroup";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "选择角色";
            this.Load += new System.EventHandler(this.frm_UserGroupMapping_AddGroup_Load);
            this.Controls.SetChildIndex(this.dgvGroup, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dtLang)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvGroup)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
