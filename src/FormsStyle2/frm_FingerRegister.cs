/*
 * Drives fingerprint enrollment for one user through an ActiveX fingerprint engine on this form.
 * Loading the form or pressing connect runs InitLoadSensor, which starts the engine on a
 * background worker and then reloads the templates returned by GetUserFingers into a fresh
 * in-memory cache whose handle lives in fpcHandle. Pressing register starts an enrollment, and the
 * engine then raises image, feature and enroll events. The enroll handler checks the finished
 * template against the cache, then either saves it to the database and cache or reports who
 * already owns it. A connect must succeed before registering, because only a successful connect
 * creates the cache and subscribes the engine events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using UserAuthority.BLL;
using UserAuthority.Model;

namespace UserAuthority.FormsStyle2
{
    public partial class frm_FingerRegister : frm_template
    {
        // BLL
        B_User bu = new B_User();
 
        // 变量
        DataTable dtRegedFingerTemp;
        /// <summary>
        /// Maps FingerFPID to the stored template string; GetRegedFingerTemp replaces this instance
        /// on every successful connect.
        /// </summary>
        Dictionary<int, string> dicRegedFingerTemp = new Dictionary<int, string>();

        /// <summary>
        /// Shared scratch holder for dtLang.Select results, overwritten by every text lookup in the
        /// handlers below.
        /// </summary>
        DataRow[] dr = null; // 临时DataRow数组

        // ZKBio
        int fpcHandle;

        /// <summary>
        /// Raised with no arguments after a finger is saved to both the database and the cache, so
        /// the opener can react to the new record.
        /// </summary>
        public delegate void delAddUserFinger();
        public event delAddUserFinger EAddUserFinger;

        public frm_FingerRegister()
        {
            InitializeComponent();
        }

        /// <summary>
        /// UserNo is kept separately in Tag because OnEnroll saves the finger under Tag, not under
        /// the displayed "No-Name" text. Registration therefore needs this constructor: with the
        /// parameterless one Tag stays null, and OnEnroll's ToString throws into its catch.
        /// </summary>
        public frm_FingerRegister(string UserNo, string UserName)
        {
            InitializeComponent();

            txtUserNo.Text = UserNo + "-" + UserName;
            txtUserNo.Tag = UserNo;
        }

        private void frm_FingerRegister_Load(object sender, EventArgs e)
        {
            try
            {
                // Overrides the FixedToolWindow border set in the designer, so the window becomes
                // resizable at runtime.
                this.FormBorderStyle = FormBorderStyle.Sizable;

                // This flag gates OnImageReceived; while it is false, captured images are not
                // drawn.
                Common.Mtd.IsFingerRegister = true;

                InitLoadSensor();
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
                return;
            }
        }

        private void frm_FingerRegister_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Closes the engine whether or not a connect ever succeeded.
            axZKFPEngX1.EndEngine();
        }

        private void btnConnectSensor_Click(object sender, EventArgs e)
        {
            try
            {
                // Only reachable after a failed connect, since a successful one disables this
                // button.
                InitLoadSensor();
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
                return;
            }
        }

        private void btnRegister_Click(object sender, EventArgs e)
        {
            try
            {
                // An enrollment already in progress is cancelled first so BeginEnroll starts
                // counting samples from the beginning.
                if (axZKFPEngX1.IsRegister)
                {
                    axZKFPEngX1.CancelEnroll();
                }
                // The number of presses is taken from the shared setting each time, so a changed
                // setting applies to the next enrollment.
                axZKFPEngX1.EnrollCount = Common.Mtd.EnrollCount;
                axZKFPEngX1.BeginEnroll();
                dr = dtLang.Select("ControlName='W1182'");
                string msg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "指纹登记开始,请按压{0}次指纹";
                lblMsg.Text = string.Format(msg, Common.Mtd.EnrollCount);
                // Stays disabled until OnEnroll finishes and re-enables it, which stops a second
                // enrollment from starting mid-way.
                btnRegister.Enabled = false;
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
                return;
            }
        }

        private void axZKFPEngX1_OnImageReceived(object sender, AxZKFPEngXControl.IZKFPEngXEvents_OnImageReceivedEvent e)
        {
            try
            {
                if (!Common.Mtd.IsFingerRegister) return;
                // Paints through the control's device context rather than setting Image, so the
                // fingerprint is lost whenever pictureBox1 repaints.
                Graphics g = pictureBox1.CreateGraphics();
                int bmpDC = g.GetHdc().ToInt32();
                axZKFPEngX1.PrintImageAt(bmpDC, 0, 0, axZKFPEngX1.ImageWidth, axZKFPEngX1.ImageHeight);
                g.ReleaseHdc();
                g.Dispose();

            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
                return;
            }
        }

        private void axZKFPEngX1_OnFeatureInfo(object sender, AxZKFPEngXControl.IZKFPEngXEvents_OnFeatureInfoEvent e)
        {
            try
            {
                // Feature events outside an enrollment are ignored.
                if (!axZKFPEngX1.IsRegister) return;
                lblMsg.Text = "";
                string msg = string.Empty;
                axZKFPEngX1.LowestQuality = Common.Mtd.LowestQuality;
                int quality = axZKFPEngX1.LastQuality;
                // A zero aQuality counts as an accepted sample. Any other value shows the
                // poor-quality text instead of progress.
                if (e.aQuality == 0)
                {
                    dr = dtLang.Select("ControlName='W1183'");
                    string fmt = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "已登记{1}次,需再按指纹{2}次";
                    // Format arguments are EnrollCount, EnrollCount-(EnrollIndex-1) and
                    // EnrollIndex-1; with EnrollCount 3 and EnrollIndex 2 they are 3, 2 and "1",
                    // and the fallback text uses only the last two.
                    msg = string.Format(fmt, axZKFPEngX1.EnrollCount,
                    axZKFPEngX1.EnrollCount - (axZKFPEngX1.EnrollIndex - 1),
                    (axZKFPEngX1.EnrollIndex - 1).ToString());
                }
                else
                {
                    dr = dtLang.Select("ControlName='W1176'");
                    msg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "当前指纹质量不合格";
                }
                lblMsg.Text = msg;
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
                return;
            }
        }

        private void axZKFPEngX1_OnEnroll(object sender, AxZKFPEngXControl.IZKFPEngXEvents_OnEnrollEvent e)
        {
            try
            {
                lblMsg.Text = "";
                // A false actionResult means the engine rejected the set of samples, shown as the
                // presses not matching.
                if (!e.actionResult)
                {
                    dr = dtLang.Select("ControlName='W1184'");
                    string msg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "登记失败,{0}次登记的指纹不一致";
                    MessageBox.Show(string.Format(msg, Common.Mtd.EnrollCount));
                }
                else
                {
                    // Uses the same "10" version string that FingerSensorConnect assigns to
                    // FPEngineVersion.
                    string sTmp = axZKFPEngX1.GetTemplateAsStringEx("10");
                    if (sTmp.Length > 0)
                    {
                        // Looks the new template up in the cache built at connect time. Any value
                        // other than -1 is treated as the FPID of a finger that is already stored.
                        int iUserID = IdentificationInFPCacheDB(fpcHandle, sTmp);
                        // 该指纹没被登记
                        if (iUserID == -1)
                        {
                            UserFingerModel uf = new UserFingerModel();
                            uf.UserNo = txtUserNo.Tag.ToString();
                            uf.FingerTemplate = sTmp;
                            uf.Notes = txtNotes.Text.Trim(); ;

                            int FingerFPID = 0;
                            bool resultDB = bu.AddUserFinger(uf, ref FingerFPID);
                            // The cache entry is keyed by the FingerFPID that AddUserFinger
                            // returned, so later identification returns the same id the database
                            // holds. Success is reported only when both the database add and the
                            // cache add return true; a failed database add leaves the cache alone.
                            bool resultFPCache = resultDB && AddRegTemplateStrToFPCacheDB(fpcHandle, FingerFPID, sTmp);
                            if (resultDB && resultFPCache)
                            {
                                // The notes are cleared only after a full success, so a failed
                                // save keeps what was typed for a retry.
                                this.txtNotes.Text = "";
                                if (EAddUserFinger != null) EAddUserFinger();

                                dr = dtLang.Select("ControlName='W1185'");
                                string msg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "登记成功";
                                MessageBox.Show(msg);
                            }
                            else
                            {
                                dr = dtLang.Select("ControlName='W1186'");
                                string msg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "登记失败";
                                MessageBox.Show(msg);
                            }
                        }
                        else //that finger was enrolled.
                        {
                            // Resolves the matched FPID to its owner so the message can name both
                            // the user number and the finger number.
                            string sUserNo = bu.GetUserByFingerFPID(iUserID);
                            dr = dtLang.Select("ControlName='W1187'");
                            string msg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "当前指纹已登记,用户编号[{0}],指纹编号[{1}]";
                            MessageBox.Show(string.Format(msg, sUserNo, iUserID));
                        }
                    }
                    else
                    {
                        dr = dtLang.Select("ControlName='W1188'");
                        string msg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "登记失败,指纹模板为空";
                        MessageBox.Show(msg);
                    }
                }
                // Reached on every path that does not throw, including mismatch, duplicate and
                // empty template, so the user can try again.
                btnRegister.Enabled = true;
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
                return;
            }
        }

        #region Functions

        /// <summary>
        /// Runs FingerSensorConnect on a BackgroundWorker and handles the outcome in
        /// RunWorkerCompleted. isSensorConnect is a captured local that is written by DoWork and
        /// read in the completion handler. The button states and message are set inside Invoke.
        /// Only after a successful connect are the stored templates reloaded and the cache rebuilt,
        /// so the cache reflects the database as of each connect.
        /// </summary>
        void InitLoadSensor()
        {
            try
            {
                bool isSensorConnect = false;
                lblMsg.Text = "";

                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += (send, args) =>
                {
                    isSensorConnect = FingerSensorConnect();
                };

                bw.RunWorkerCompleted += (send, args) =>
                {
                    if (this != null && this.IsHandleCreated)
                    {
                        this.Invoke(new Action(() =>
                        {
                            if (!isSensorConnect)
                            {
                                dr = dtLang.Select("ControlName='W1174'");
                                lblMsg.Text = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "指纹设备连接失败";
                                btnConnectSensor.Enabled = true;
                                btnRegister.Enabled = false;
                            }
                            else
                            {
                                dr = dtLang.Select("ControlName='W1173'");
                                lblMsg.Text = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "指纹设备连接成功";
                                btnConnectSensor.Enabled = false;
                                btnRegister.Enabled = true;
                            }
                        }));

                        if (!isSensorConnect)
                            return;

                        // 获取用户指纹
                        GetRegedFingerTemp();

                        //【比对时的模板】
                        AddAllRegTemplateToFPCacheDB(dicRegedFingerTemp);
                    }
                    bw.Dispose();
                };
                bw.RunWorkerAsync();
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
                return;
            }
        }

        /// <summary>
        /// ZK: 获取注册模板
        /// </summary>
        void GetRegedFingerTemp()
        {
            try
            {
                dicRegedFingerTemp = new Dictionary<int, string>();//清空
                // Each returned row adds one FingerFPID-to-template entry. A duplicate FingerFPID
                // makes Dictionary.Add throw, and a non-numeric one makes Convert throw. Either
                // way the exception is rethrown to the caller.
                dtRegedFingerTemp = bu.GetUserFingers("");
                if (dtRegedFingerTemp.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtRegedFingerTemp.Rows)
                    {
                        dicRegedFingerTemp.Add(Convert.ToInt32(dr["FingerFPID"].ToString()), dr["FingerTemplate"].ToString());
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// ZK: 指纹机连接
        /// </summary>
        bool FingerSensorConnect()
        {
            bool result = false;
            try
            {
                //关闭连接的指纹机
                axZKFPEngX1.EndEngine();

                //当没有指纹机与主机连接时，设置成0
                axZKFPEngX1.FakeFunOn = 1;
                // InitEngine returning 0 is the only path that yields true.
                if (axZKFPEngX1.InitEngine() == 0)
                {
                    axZKFPEngX1.FPEngineVersion = "10";
                    // A cache is created here, but AddAllRegTemplateToFPCacheDB frees it and
                    // replaces the handle right after a successful connect.
                    fpcHandle = axZKFPEngX1.CreateFPCacheDB();
                    // Handlers are attached only after the engine starts, so no engine events
                    // reach this form before a successful connect.
                    axZKFPEngX1.OnImageReceived += new AxZKFPEngXControl.IZKFPEngXEvents_OnImageReceivedEventHandler(axZKFPEngX1_OnImageReceived);
                    axZKFPEngX1.OnFeatureInfo += new AxZKFPEngXControl.IZKFPEngXEvents_OnFeatureInfoEventHandler(axZKFPEngX1_OnFeatureInfo);
                    axZKFPEngX1.OnEnroll += new AxZKFPEngXControl.IZKFPEngXEvents_OnEnrollEventHandler(axZKFPEngX1_OnEnroll);
                    result = true;
                }
                else
                {
                    axZKFPEngX1.EndEngine();
                    result = false;
                }
            }
            catch
            {
                // Any exception from the engine is reported only as a failed connection.
                result = false;
            }
            return result;
        }

        /// <summary>
        ///  ZK:把所有指纹注册模板加入FPCacheDB
        /// </summary>
        /// <param name="dicFingerTemp">指纹列表</param>
        bool AddAllRegTemplateToFPCacheDB(Dictionary<int, string> dicFingerTemp)
        {
            bool result = false;
            try
            {
                // Start from a fresh cache so a reconnect does not add the same FPIDs twice; the
                // freed handle is replaced by a new one. Adding stops at the first failure. An
                // empty dictionary returns false.
                axZKFPEngX1.FreeFPCacheDB(fpcHandle);
                fpcHandle = axZKFPEngX1.CreateFPCacheDB();
                foreach (int iKey in dicFingerTemp.Keys)
                {
                    // Each template is decoded from its stored string before it is added. The
                    // result reflects only the last attempted add, so true means every entry was
                    // added.
                    result = AddRegTemplateToFPCacheDB(fpcHandle, iKey, dicFingerTemp[iKey]);
                    if (!result)
                    {
                        break;
                    }
                }
            }
            catch { return result; }
            return result;
        }

        /// <summary>
        /// 添加一个模板到FPCacheDB
        /// </summary>
        /// <param name="fpcHandle">FPCacheDB句柄</param>
        /// <param name="FPID">指纹编号</param>
        /// <param name="sRegTemplate">指纹模板</param>
        /// <returns>成功标识值 true/false</returns>
        bool AddRegTemplateToFPCacheDB(int fpcHandle, int FPID, String sRegTemplate)
        {
            bool result = false;
            try
            {
                // Decodes the stored string with DecodeTemplate1 first. The add counts as
                // successful only when the engine returns 1, and an exception yields false.
                result = (axZKFPEngX1.AddRegTemplateToFPCacheDB(fpcHandle, FPID, axZKFPEngX1.DecodeTemplate1(sRegTemplate)) == 1);
            }
            catch
            {
                return result;
            }
            return result;
        }

        /// <summary>
        /// 用字符串模板添加注册模板
        /// </summary>
        /// <param name="fpcHandle">FPCacheDB句柄</param>
        /// <param name="FPID">指纹编号</param>
        /// <param name="sRegTemplate">指纹模板</param>
        bool AddRegTemplateStrToFPCacheDB(int fpcHandle, int FPID, String sRegTemplate)
        {
            bool result = false;
            try
            {
                // Passes the template string straight to the engine with no decode step, unlike
                // AddRegTemplateToFPCacheDB. A return of 1 means success and anything else, or an
                // exception, gives false.
                result = (axZKFPEngX1.AddRegTemplateStrToFPCacheDB(fpcHandle, FPID, sRegTemplate) == 1);
            }
            catch
            {
                return result;
            }
            return result;
        }

        /// <summary>
        /// 移除FPCacheDB中的某一个模板
        /// </summary>
        /// <param name="fpcHandle">FPCacheDB句柄</param>
        /// <param name="FPID">指纹编号</param>
        /// <returns>成功标识值 true/false</returns>
        bool RemoveRegTemplateFromFPCacheDB(int fpcHandle, int FPID)
        {
            // Unlike the two add helpers, this rethrows engine exceptions instead of returning
            // false.
            try
            {
                //如果FPCacheDB不支援可tkfplib.dll可搜寻的模板数目时，必须使用这个函数
                return (axZKFPEngX1.RemoveRegTemplateFromFPCacheDB(fpcHandle, FPID) == 1);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 判断指纹是否被登记
        /// </summary>
        /// <param name="fpcHandle">FPCacheDB句柄</param>
        /// <param name="sTemplate">指纹模板</param>
        /// <returns>没有返回-1,有返回FPID</returns>
        int IdentificationInFPCacheDB(int fpcHandle, string sTemplate)
        {
            try
            {
                // grade and iFID are passed by reference but never read afterwards; only the
                // engine's return value decides the result.
                int grade = 1;
                int iFID = 8;
                int iResult = axZKFPEngX1.IdentificationInFPCacheDB(fpcHandle, axZKFPEngX1.DecodeTemplate1(sTemplate), ref iFID, ref grade);
                return iResult;
            }
            catch
            {
                throw;
            }
        }

        #endregion

    }
}
