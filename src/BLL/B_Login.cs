/*
 * Checks a user name and password against the login table, fills the process-wide Mtd session
 * fields on success, and remembers the account in a file under the user's application-data folder.
 * ChkLogin compares the MD5 text of the password, throws with a localized message on failure, then
 * calls SaveUserAccount. LoadUserAccount reads that single-line file back, splitting the name from
 * the encrypted password at '|'.
 */
using System;
using System.Linq;
using System.Text;
using UserAuthority.DAL;
using UserAuthority.Common;
using System.Data.SqlClient;
using System.IO;
using UserAuthority.FormsStyle2;

namespace UserAuthority.BLL
{
    public class B_Login
    {
        D_Login dlg = new D_Login();

        /// <summary>
        /// Returns only true, since every path that does not throw sets isLogin. Callers detect
        /// failure through the exception, whose Source text tells an unknown user from a wrong
        /// password.
        /// </summary>
        public bool ChkLogin(string sUser, string sPwd, bool UserChkd, bool PwdChkd, frm_template pFrm,bool isFingerChk=false)
        {
             bool isLogin= false;
             Mtd m = new Mtd();

                // The reader, and with it its connection, is closed on leaving, also when a check throws.
                using (SqlDataReader sdr = dlg.GetLoginInfo(sUser))
                if (sdr.Read())
                {
                    // With isFingerChk set, the password comparison is skipped, but the user name
                    // must still exist in the table.
                    if (sdr["Password"].ToString() != m.MD5(sPwd) && !isFingerChk)
                    {
                        //Invalid Password!!
                        System.Data.DataRow[] dr = pFrm.dtLang.Select("ControlName='W0067'");
                        // The message text comes from the form's language table by control code,
                        // falling back to a built-in message when no row matches.
                        string strErrInvalidPsw = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "无效密码！";
                        Exception e = new Exception(strErrInvalidPsw);
                        e.Source = "password isn't valid";
                        throw e;
                    }

                    // These static fields are shared by the whole process and are written before
                    // the account file is saved, so a failure in SaveUserAccount leaves the
                    // session already filled.
                    Mtd.UserNo = sdr["UserNo"].ToString();
                    Mtd.UserName = sdr["UserName"].ToString();
                    Mtd.UserGroupNo = sdr["UserGroupNo"].ToString();
                    Mtd.UserNickName = sdr["UserNickName"].ToString();
                    Mtd.PasswordEncrypt = sdr["Password"].ToString();
                    Mtd.LoginTime = DateTime.Now;

                    isLogin = true;
                }
                else
                {
                    //Invalid UserName!!
                    System.Data.DataRow[] dr = pFrm.dtLang.Select("ControlName='W0626'");
                    string strErrInvalidUserName = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "用户名不存在！";
                    Exception e = new Exception(strErrInvalidUserName);
                    e.Source = "username doesn't exists";
                    throw e;
                }

            try
            {
                StringBuilder sb = new StringBuilder();

                // File content: with UserChkd and PwdChkd, the name, '|' and the Base64 DES text
                // of the password; with UserChkd only, a name u gives "u|"; otherwise an empty
                // string, which clears any remembered account.
                if (UserChkd)
                {
                    sb.Append(sUser);
                    sb.Append("|");
                    if (PwdChkd)
                    {
                        sb.Append(Mtd.Encrypt("KEY_PLACEHOLDER", sPwd));
                    }
                }
                else
                {
                    sb.Append("");
                }

                SaveUserAccount(sb);
            }
            catch (Exception e)
            {
                throw e;
            }
        
            return isLogin;
        }

        public void SaveUserAccount(StringBuilder sb)
        {
            string sPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\PRIRATRO.AWS_V5";
            string sFile = "Conf.dat";

            if (!Directory.Exists(sPath))
            {
                Directory.CreateDirectory(sPath);
            }

            sPath = sPath + "\\" + sFile;

            if (!File.Exists(sPath))
            {
                FileStream fs = new FileStream(sPath, FileMode.Create, FileAccess.Write);
                fs.Close();
            }

            // This StreamWriter replaces the whole file content, so each save holds exactly one
            // account.
            StreamWriter sw = new StreamWriter(sPath);

            try
            {
                sw.Write(sb.ToString());
            }
            catch
            {
                throw;
            }
            finally
            {
                sw.Close();
            }
        }

        public void LoadUserAccount(ref string sUser, ref string sPwd)
        {
            string sPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\PRIRATRO.AWS_V5\\Conf.dat";

            if (!File.Exists(sPath))
            {
                sUser = string.Empty;
                sPwd = string.Empty;
            }
            else
            {
                StreamReader sr = new StreamReader(sPath);
                try
                {
                    // Only the first line is read; an empty file, as written when UserChkd is
                    // false, gives null here.
                    string str = sr.ReadLine();

                    if (str == null)
                    {
                        sUser = string.Empty;
                        sPwd = string.Empty;
                    }
                    else
                    {
                        string[] strArray = str.Split('|');
                        sUser = strArray[0];
                        // Mtd.Decrypt returns an empty string for an empty or undecryptable part,
                        // so a name saved without a password loads with sPwd empty.
                        sPwd = Mtd.Decrypt("KEY_PLACEHOLDER", strArray[1]);
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    sr.Close();
                }
            }
        }

        /// <summary>
        /// Get all account information
        /// </summary>
        public System.Data.DataTable GetUser()
        {
            try
            {
                return dlg.GetUser();
            }
            catch
            {
                throw;
            }
        }
    }
}
