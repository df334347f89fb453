namespace UserAuthority.FormsStyle2
{
    partial class frm_LoginFinger
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.axZKFPEngX1 = new AxZKFPEngXControl.AxZKFPEngX();
            this.lblMsg = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dtLang)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.axZKFPEngX1)).BeginInit();
            this.SuspendLayout();
            // 
            // axZKFPEngX1
            // 
            this.axZKFPEngX1.Enabled = true;
            this.axZKFPEngX1.Location = new System.Drawing.Point(290, 28);
            this.axZKFPEngX1.Name = "axZKFPEngX1";
            this.axZKFPEngX1.Size = new System.Drawing.Size(24, 24);
            this.axZKFPEngX1.TabIndex = 8;
            // 
            // lblMsg
            // 
            this.lblMsg.ForeColor = System.Drawing.Color.Red;
            this.lblMsg.Location = new System.Drawing.Point(13, 165);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(295, 20);
            this.lblMsg.TabIndex = 9;
            this.lblMsg.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // frm_LoginFinger
            // 
            this.ClientSize = new System.Drawing.Size(320, 190);
            this.Controls.Add(this.lblMsg);
            this.Controls.Add(this.axZKFPEngX1);
            this.Name = "frm_LoginFinger";
            this.Text = "用户登录（可按压指纹）";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frm_LoginFinger_FormClosed);
            this.Load += new System.EventHandler(this.frm_LoginFinger_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dtLang)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.axZKFPEngX1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private AxZKFPEngXControl.AxZKFPEngX axZKFPEngX1;
        private System.Windows.Forms.Label lblMsg;
    }
}
