/*
 * Extends the combo-box password login so that a fingerprint can also sign a user in. On load it
 * starts the reader engine, builds a template cache from every enrolled finger row, and only then
 * subscribes to OnCapture. Each press is identified against that cache, mapped back to a user name
 * through the same rows, and passed to the base SignIn. Closing the form stops the engine.
 * fpcHandle and dtRegedFingerTemp are set in Load and read in the capture handler, so captures
 * only work after Load has succeeded.
 */
using System;
using System.Data;
using System.Windows.Forms;
using UserAuthority.BLL;

namespace UserAuthority.FormsStyle2
{
    /// <summary>
    /// 账号密码登录，另可用指纹登录
    /// </summary>
    public partial class frm_LoginFinger : frm_LoginComboBox
    {
        B_User bu = new B_User();
        DataTable dtRegedFingerTemp;
        DataRow[] dr = null;
        int fpcHandle;

        public frm_LoginFinger() : this(string.Empty)
        {
        }

        public frm_LoginFinger(string username) : base(username)
        {
            InitializeComponent();
        }

        private void frm_LoginFinger_Load(object sender, EventArgs e)
        {
            try
            {
                // 与指纹登记相同的连接方式
                axZKFPEngX1.EndEngine();
                axZKFPEngX1.FakeFunOn = 1;
                // A non-zero result means the reader did not start; returning here skips building
                // the cache and subscribing to OnCapture, so no press is ever handled.
                if (axZKFPEngX1.InitEngine() != 0)
                {
                    dr = dtLang.Select("ControlName='W1174'");
                    lblMsg.Text = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "指纹设备连接失败";
                    return;
                }
                axZKFPEngX1.FPEngineVersion = "10";
                fpcHandle = axZKFPEngX1.CreateFPCacheDB();
                dtRegedFingerTemp = bu.GetUserFingers("");
                foreach (DataRow row in dtRegedFingerTemp.Rows)
                {
                    // FingerFPID must parse as an int; a value that doesn't throws into the catch,
                    // which leaves later rows uncached and OnCapture unsubscribed.
                    axZKFPEngX1.AddRegTemplateStrToFPCacheDB(fpcHandle, Convert.ToInt32(row["FingerFPID"].ToString()), row["FingerTemplate"].ToString());
                }
                axZKFPEngX1.OnCapture += new AxZKFPEngXControl.IZKFPEngXEvents_OnCaptureEventHandler(axZKFPEngX1_OnCapture);
                dr = dtLang.Select("ControlName='W1173'");
                lblMsg.Text = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "指纹设备连接成功";
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
            }
        }

        private void frm_LoginFinger_FormClosed(object sender, FormClosedEventArgs e)
        {
            axZKFPEngX1.EndEngine();
        }

        /// <summary>
        /// 按压指纹：识别出的指纹以其账号登录（不校验密码）
        /// </summary>
        private void axZKFPEngX1_OnCapture(object sender, AxZKFPEngXControl.IZKFPEngXEvents_OnCaptureEvent e)
        {
            try
            {
                int score = 0;
                int processedNum = 0;
                string sTmp = axZKFPEngX1.GetTemplateAsStringEx("10");
                int iFPID = axZKFPEngX1.IdentificationInFPCacheDB(fpcHandle, axZKFPEngX1.DecodeTemplate1(sTmp), ref score, ref processedNum);
                DataRow[] drUser = dtRegedFingerTemp.Select("FingerFPID=" + iFPID);
                // An unmatched press (-1) and an FPID with no row in dtRegedFingerTemp are both
                // reported as an unregistered finger; a match signs in the UserName of the first
                // matching row.
                if (iFPID == -1 || drUser.Length < 1)
                {
                    dr = dtLang.Select("ControlName='W1189'");
                    MessageBox.Show(dr.Length > 0 ? dr[0]["ControlText"].ToString() : "指纹未登记");
                    return;
                }
                SignIn(drUser[0]["UserName"].ToString(), string.Empty, true);
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
            }
        }
    }
}
