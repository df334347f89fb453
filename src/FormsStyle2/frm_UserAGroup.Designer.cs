namespace UserAuthority.FormsStyle2
{
    partial class frm_UserAGroup
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblUserGroupNo = new System.Windows.Forms.Label();
            this.lblUserGroupName = new System.Windows.Forms.Label();
            this.lblUserGroupName2 = new System.Windows.Forms.Label();
            this.lblNotes = new System.Windows.Forms.Label();
            this.txtGroupNo = new System.Windows.Forms.TextBox();
            this.txtGroupName = new System.Windows.Forms.TextBox();
            this.txtGroupNameText = new System.Windows.Forms.TextBox();
            this.txtNotes = new System.Windows.Forms.TextBox();
            this.chkIsValid = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dtLang)).BeginInit();
            this.SuspendLayout();
            // 
            // lblUserGroupNo
            // 
            this.lblUserGroupNo.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lblUserGroupNo.Location = new System.Drawing.Point(12, 35);
            this.lblUserGroupNo.Name = "lblUserGroupNo";
            this.lblUserGroupNo.Size = new System.Drawing.Size(117, 12);
            this.lblUserGroupNo.TabIndex = 0;
            this.lblUserGroupNo.Text = "用户组编号";
            this.lblUserGroupNo.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblUserGroupName
            // 
            this.lblUserGroupName.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lblUserGroupName.AutoSize = true;
            this.lblUserGroupName.Location = new System.Drawing.Point(12, 153);
            this.lblUserGroupName.Name = "lblUserGroupName";
            this.lblUserGroupName.Size = new System.Drawing.Size(65, 12);
            this.lblUserGroupName.TabIndex = 1;
            this.lblUserGroupName.Text = "用户组名称";
            this.lblUserGroupName.Visible = false;
            // 
            // lblUserGroupName2
            // 
            this.lblUserGroupName2.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lblUserGroupName2.Location = new System.Drawing.Point(12, 61);
            this.lblUserGroupName2.Name = "lblUserGroupName2";
            this.lblUserGroupName2.Size = new System.Drawing.Size(117, 12);
            this.lblUserGroupName2.TabIndex = 2;
            this.lblUserGroupName2.Text = "用户组名称";
            this.lblUserGroupName2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblNotes
            // 
            this.lblNotes.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lblNotes.Location = new System.Drawing.Point(12, 88);
            this.lblNotes.Name = "lblNotes";
            this.lblNotes.Size = new System.Drawing.Size(117, 12);
            this.lblNotes.TabIndex = 3;
            this.lblNotes.Text = "备注";
            this.lblNotes.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtGroupNo
            // 
            this.txtGroupNo.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.txtGroupNo.Location = new System.Drawing.Point(136, 31);
            this.txtGroupNo.Name = "txtGroupNo";
            this.txtGroupNo.Size = new System.Drawing.Size(169, 21);
            this.txtGroupNo.TabIndex = 4;
            // 
            // txtGroupName
            // 
            this.txtGroupName.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.txtGroupName.Location = new System.Drawing.Point(84, 149);
            this.txtGroupName.Name = "txtGroupName";
            this.txtGroupName.Size = new System.Drawing.Size(169, 21);
            this.txtGroupName.TabIndex = 5;
            this.txtGroupName.Visible = false;
            // 
            // txtGroupNameText
            // 
            this.txtGroupNameText.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.txtGroupNameText.Location = new System.Drawing.Point(136, 57);
            this.txtGroupNameText.Name = "txtGroupNameText";
            this.txtGroupNameText.Size = new System.Drawing.Size(169, 21);
            this.txtGroupNameText.TabIndex = 6;
            // 
            // txtNotes
            // 
            this.txtNotes.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.txtNotes.Location = new System.Drawing.Point(136, 84);
            this.txtNotes.Name = "txtNotes";
            this.txtNotes.Size = new System.Drawing.Size(169, 21);
            this.txtNotes.TabIndex = 7;
            // 
            // chkIsValid
            // 
            this.chkIsValid.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.chkIsValid.AutoSize = true;
            this.chkIsValid.Checked = true;
            this.chkIsValid.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIsValid.Location = new System.Drawing.Point(57, 119);
            this.chkIsValid.Name = "chkIsValid";
            this.chkIsValid.Size = new System.Drawing.Size(72, 16);
            this.chkIsValid.TabIndex = 8;
            this.chkIsValid.Text = "是否有效";
            this.chkIsValid.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnOK.Location = new System.Drawing.Point(135, 115);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 9;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(226, 115);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // frm_UserAGroup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(357, 175);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.chkIsValid);
            this.Controls.Add(this.txtNotes);
            this.Controls.Add(this.txtGroupNameText);
            this.Controls.Add(this.txtGroupName);
            this.Controls.Add(this.txtGroupNo);
            this.Controls.Add(this.lblNotes);
            this.Controls.Add(this.lblUserGroupName2);
            this.Controls.Add(this.lblUserGroupName);
            this.Controls.Add(this.lblUserGroupNo);
            this.Name = "frm_UserAGroup";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "新增用户组";
            this.Load += new System.EventHandler(this.frm_UserAGroup_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dtLang)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblUserGroupNo;
        private System.Windows.Forms.Label lblUserGroupName;
        private System.Windows.Forms.Label lblUserGroupName2;
        private System.Windows.Forms.Label lblNotes;
        private System.Windows.Forms.TextBox txtGroupNo;
        private System.Windows.Forms.TextBox txtGroupName;
        private System.Windows.Forms.TextBox txtGroupNameText;
        private System.Windows.Forms.TextBox txtNotes;
        private System.Windows.Forms.CheckBox chkIsValid;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
