/*
 * Shared infrastructure: Log writes timestamped error and trace blocks into dated files under
 * per-category folders, and IniFile reads and writes Windows INI values through kernel32. Mtd
 * holds process-wide static state: the logged-in user's fields, the hidden-menu list, file paths,
 * cached tables and language. It also provides MD5 hashing, DES encryption of remembered passwords
 * and plain text-file logging. Login code fills the Mtd user fields, and business classes report
 * caught exceptions through Log.GetIns().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using System.Windows.Controls;
using System.Runtime.InteropServices;

namespace UserAuthority.Common
{
    public class Log
    {
        private object lockHelper = new object();

        /// <summary>
        /// Root folder that category subfolders are appended to; the constructors overwrite this
        /// initial value.
        /// </summary>
        private string LogPath = AppDomain.CurrentDomain.BaseDirectory;

        public enum LogType
        {
            /// <summary>
            /// System
            /// </summary>
            System = 0,
            /// <summary>
            /// Error
            /// </summary>
            Error = 10,
            /// <summary>
            /// Sql error
            /// </summary>
            SqlError = 20,

            /// <summary>
            /// Plc log
            /// </summary>
            PlcLog = 30,

            /// <summary>
            /// plcAlarm
            /// </summary>
            PlcAlarm = 40,

            /// <summary>
            /// Handshake
            /// </summary>
            Handshake = 50,

            /// <summary>
            /// process log
            /// </summary>
            ProcessLog = 60,

            /// <summary>
            /// packing log
            /// </summary>
            PackingLog = 70,

            /// <summary>
            /// MES log
            /// </summary>
            MESLog = 80,

            /// <summary>
            /// WebService Log
            /// </summary>
            WebServiceLog = 90,

            /// <summary>
            /// DBCompareSynchronise Log
            /// </summary>
            DBCompareSynchronise = 100

        }
        
        /// <summary>
        /// Returns the one shared Log created when the class is first used, rooted at the
        /// application's base directory.
        /// </summary>
        public static Log GetIns()
        {
            return _instance;
        }

        /// <summary>
        /// Creates a new Log on every call instead of reusing the shared one. strLogPath is joined
        /// to subfolder names by plain concatenation, so it needs a trailing backslash.
        /// </summary>
        public static Log GetIns(string strLogPath)
        {
            return new Log(strLogPath);
        }

        public Log() : this(AppDomain.CurrentDomain.BaseDirectory) { }

        public Log( string strLogPath)
        {
            LogPath = strLogPath;
        }


        private static Log _instance = new Log();
        #region WriteLog
        /// <summary>
        /// Builds the target file from LogPath, a category subfolder, a month folder named by
        /// four-digit year and two-digit month, and a daily file named year-month-day with a .log
        /// extension. It then hands the text to FilesOperation.SaveFile as UTF-8. A LogType outside
        /// the switch adds no category folder, so its month folder sits directly under LogPath.
        /// Exceptions are swallowed, so a logging failure is not reported to the caller.
        /// </summary>
        private void WriteLog(string LogStr, LogType logType)
        {
            try
            {
                string filepath = LogPath;
                switch (logType)
                {
                    // Errors go under Log, while the trace categories go under Readme.
                    case LogType.System:
                        filepath += @"Log\System\"; break;
                    case LogType.Error:
                        filepath += @"Log\Error\"; break;
                    case LogType.SqlError:
                        filepath += @"Log\SqlError\"; break;
                    case LogType.PlcLog:
                        filepath += @"Readme\PLCLog\"; break;
                    case LogType.PlcAlarm:
                        filepath += @"Readme\PlcAlarm\"; break;
                    case LogType.Handshake:
                        filepath += @"Readme\Handshake\"; break;
                    case LogType.ProcessLog:
                        filepath += @"Readme\ProcessLog\"; break;
                    case LogType.PackingLog:
                        filepath += @"Readme\PackingLog\"; break;
                    case LogType.MESLog:
                        filepath += @"Readme\MESLog\"; break;
                    case LogType.WebServiceLog:
                        filepath += @"Readme\WebServiceLog\"; break;
                    case LogType.DBCompareSynchronise:
                        filepath += @"Readme\DBCompareSynchronise\"; break;
                }
                filepath = filepath + DateTime.Now.ToString("yyyyMM") + @"\";
                string filename = DateTime.Now.ToString("yyyy-MM-dd")+ ".log";
                new FilesOperation().SaveFile(filepath, filename, LogStr,"UTF-8");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same folder rules as the overload above; only the file name differs, being LogFileName,
        /// an underscore and the daily date, so several named logs can share one month folder.
        /// </summary>
        private void WriteLog(string LogStr, LogType logType,string LogFileName)
        {
            try
            {
                string filepath =LogPath;
                switch (logType)
                {
                    case LogType.System:
                        filepath += @"Log\System\"; break;
                    case LogType.Error:
                        filepath += @"Log\Error\"; break;
                    case LogType.SqlError:
                        filepath += @"Log\SqlError\"; break;
                    case LogType.PlcLog:
                        filepath += @"Readme\PLCLog\"; break;
                    case LogType.PlcAlarm:
                        filepath += @"Readme\PlcAlarm\"; break;
                    case LogType.Handshake:
                        filepath += @"Readme\Handshake\"; break;
                    case LogType.ProcessLog:
                        filepath += @"Readme\ProcessLog\"; break;
                    case LogType.PackingLog:
                        filepath += @"Readme\PackingLog\"; break;
                    case LogType.MESLog:
                        filepath += @"Readme\MESLog\"; break;
                    case LogType.WebServiceLog:
                        filepath += @"Readme\WebServiceLog\"; break;
                    case LogType.DBCompareSynchronise:
                        filepath += @"Readme\DBCompareSynchronise\"; break;
                }
                filepath = filepath + DateTime.Now.ToString("yyyyMM") + @"\";
                string filename = LogFileName+"_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                new FilesOperation().SaveFile(filepath, filename, LogStr, "UTF-8");
            }
            catch
            {
            }
        }
        #endregion WriteLog

        #region WriteErrorLog
       /// <summary>
        /// Save error info
       /// </summary>
       /// <param name="ex">exception</param>
        /// <param name="logType">Log type</param>
        public void WriteErrorLog(Exception ex, LogType logType)
        {

            try
            {

                DateTime dtNow = DateTime.Now;
                // The millisecond part is appended without zero padding, so 5 ms shows as :5 and
                // 50 ms as :50. The stamp is taken once, so every line of the block carries the
                // same time.
                string strCurTime = "[" + dtNow.ToString("yyyy-MM-dd HH:mm:ss:") + dtNow.Millisecond.ToString() + "] ";

                StringBuilder sbLog = new StringBuilder();
                sbLog.AppendLine("----------------------------------");
                // The innermost exception's message and stack come first, then the category, then
                // the outer exception's message, Source and stack. For an exception with no inner
                // exception, both parts repeat the same data; Source is where ChkLogin's reason
                // text appears.
                sbLog.AppendFormat("{0} Error Msg：{1}",strCurTime, ex.GetBaseException().Message);
                sbLog.AppendLine();
                sbLog.AppendFormat("{0} Stack：{1}", strCurTime,  ex.GetBaseException().StackTrace);
                sbLog.AppendLine();
                sbLog.AppendFormat("{0} Ect：{1}", strCurTime, logType);
                sbLog.AppendLine();

                sbLog.AppendFormat("{0} {1}", strCurTime, ex.Message);
                sbLog.AppendLine();
                sbLog.AppendFormat("{0} {1}", strCurTime, ex.Source);
                sbLog.AppendLine();
                sbLog.AppendFormat("{0} {1}", strCurTime, ex.StackTrace);
                sbLog.AppendLine();
                sbLog.AppendLine("----------------------------------");

                WriteLog(sbLog.ToString(), logType);

            }
            catch (Exception)
            { }
        }
        #endregion WriteErrorLog

        #region WriteReadmeLog
        /// <summary>
        ///  WriteReadmeLog
        /// </summary>
        /// <param name="arrMsg">Inspection content</param>
        /// <param name="logType">log type</param>
        public void WriteReadmeLog(ArrayList arrMsg,  LogType logType)
        {
            
            try
            {

                DateTime dtNow = DateTime.Now;
                string strCurTime = "[" + dtNow.ToString("yyyy-MM-dd HH:mm:ss:") + dtNow.Millisecond.ToString() + "] ";

                StringBuilder sbLog = new StringBuilder();
                sbLog.AppendLine("----------------------------------");
                // Each item becomes one line with the shared timestamp, formatted through its
                // ToString; an empty list still writes the two separator lines.
                foreach (Object obj in arrMsg)
                {
                    sbLog.AppendFormat("{0} {1}", strCurTime, obj);
                    sbLog.AppendLine();
                }

                sbLog.AppendLine("----------------------------------");

                WriteLog(sbLog.ToString(), logType);

            }
            catch (Exception)
            { }
        }


        /// <summary>
        /// Same block layout as the ArrayList overload, for a list of strings.
        /// </summary>
        public void WriteReadmeLog(List<string> ltMsg, LogType logType)
        {

            try
            {

                DateTime dtNow = DateTime.Now;
                string strCurTime = "[" + dtNow.ToString("yyyy-MM-dd HH:mm:ss:") + dtNow.Millisecond.ToString() + "] ";

                StringBuilder sbLog = new StringBuilder();
                sbLog.AppendLine("----------------------------------");
                foreach (string str in ltMsg)
                {
                    sbLog.AppendFormat("{0} {1}", strCurTime, str);
                    sbLog.AppendLine();
                }

                sbLog.AppendLine("----------------------------------");

                WriteLog(sbLog.ToString(), logType);

            }
            catch (Exception)
            { }
        }



        /// <summary>
        /// Routes the block to a file named after LogFileName through the three-argument WriteLog.
        /// </summary>
        public void WriteReadmeLog(ArrayList arrMsg, LogType logType, string LogFileName)
        {

            try
            {

                DateTime dtNow = DateTime.Now;
                string strCurTime = "[" + dtNow.ToString("yyyy-MM-dd HH:mm:ss:") + dtNow.Millisecond.ToString() + "] ";

                StringBuilder sbLog = new StringBuilder();
                sbLog.AppendLine("----------------------------------");
                foreach (Object obj in arrMsg)
                {
                    sbLog.AppendFormat("{0} {1}", strCurTime, obj);
                    sbLog.AppendLine();
                }

                sbLog.AppendLine("----------------------------------");

                WriteLog(sbLog.ToString(), logType, LogFileName);

            }
            catch (Exception)
            { }
        }
        #endregion WriteReadmeLog
    }

    /// <summary>
    /// Thin wrapper over the Win32 private-profile functions for one INI file, whose path is set at
    /// construction and can be changed through the public path field.
    /// </summary>
    public class IniFile
    {
        public string path;
        [DllImport("kernel32")] 
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")] 
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// construction
        /// </summary>
        /// <param name="INIPath"></param>
        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        ///write ini 
        /// </summary>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, this.path);
        }
               
        /// <summary>
        /// read the value of ini object
        /// </summary>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public string IniReadValue(string Section, string Key)
        {
            // The buffer holds 255 characters, so longer values come back truncated; a missing
            // section or key returns the empty default.
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
            return temp.ToString();
        }
    }

    /// <summary>
    /// All fields are static, so every caller in the process sees the same values; MD5 is the only
    /// method that needs an instance.
    /// </summary>
    public class Mtd
    {
        /// <summary>
        /// Stored as object and cast back to Menu on read; the setter accepts only a Menu, so the
        /// cast holds for any value set through it.
        /// </summary>
        public static Menu mRootWPF
        {
            get { return (Menu)Mtd._mRootWPF; }
            set { Mtd._mRootWPF = value; }
        }

        public static bool IsAppStarted = false;

        /// <summary>
        /// Session fields start empty and are filled by ChkLogin after a successful check;
        /// LoginTime stays null until then.
        /// </summary>
        private static String _UserNo = String.Empty;
        private static String _UserName = String.Empty;
        private static String _UserNickName = String.Empty;
        private static String _PasswordEncrypt = string.Empty;
        private static String _UserGroupNo = String.Empty;
        private static Nullable<DateTime> _LoginTime = null;
        private static object _mRootWPF = null;

        /// <summary>
        ///User code
        /// </summary>
        public static string UserNo
        {
            get { return Mtd._UserNo; }
            set { Mtd._UserNo = value; }

        }
        /// <summary>
        /// User name
        /// </summary>
        public static string UserName
        {
            get { return Mtd._UserName; }
            set { Mtd._UserName = value; }
        }

        /// <summary>
        /// Jobnumber
        /// </summary>
        public static string UserNickName
        {
            get { return Mtd._UserNickName; }
            set { Mtd._UserNickName = value; }
        }

        /// <summary>
        /// Password
        /// </summary>
        public static string PasswordEncrypt
        {
            get { return Mtd._PasswordEncrypt; }
            set { Mtd._PasswordEncrypt = value; }
        }

        /// <summary>
        /// user group
        /// </summary>
        public static string UserGroupNo
        {
            get { return Mtd._UserGroupNo; }
            set { Mtd._UserGroupNo = value; }
        }

        /// <summary>
        /// Login Time
        /// </summary>
        public static Nullable<DateTime> LoginTime
        {
            get { return Mtd._LoginTime; }
            set { Mtd._LoginTime = value; }
        }

        /// <summary>
        /// MD5 encryption
        /// </summary>
        /// <returns></returns>
        public string MD5(string inStr)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // Hashes the GB2312 bytes of the text, not UTF-8, and writes each of the 16 hash bytes
            // as two lowercase hex digits, giving 32 characters; a byte 0x0A becomes "0a". Stored
            // passwords must be in this exact form, because ChkLogin compares the strings
            // case-sensitively.
            byte[] array = Encoding.GetEncoding("GB2312").GetBytes(inStr);
            array = md5.ComputeHash(array);
            string outStr = "";
            for (int i = 0; i < array.Length; i++)
            {
                outStr = outStr + array[i].ToString("x2");
            }
            return outStr;
        }

        /// <summary>
        /// MD5 encryption
        /// </summary>
        /// <returns></returns>
        public static string md5(string inStr)
        {
            // Static twin of MD5 with the same encoding and output, usable without an instance.
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] array = Encoding.GetEncoding("GB2312").GetBytes(inStr);
            array = md5.ComputeHash(array);
            string outStr = "";
            for (int i = 0; i < array.Length; i++)
            {
                outStr = outStr + array[i].ToString("x2");
            }
            return outStr;
        }

        /// <summary>
        ///  algorithm: DES
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Encrypt(string Key, string str)
        {
            // Only the first 8 characters of Key are used, as UTF-8 bytes for the 8-byte DES key.
            // A Key shorter than 8 characters throws here, before the try, instead of returning an
            // empty string.
            byte[] rgbKey = Encoding.UTF8.GetBytes(Key.Substring(0, 8));
            byte[] rgbIV = IV;
            byte[] inputByteArray = Encoding.UTF8.GetBytes(str);

            try
            {
                DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                // The provider's default CBC mode and PKCS7 padding apply, so output is a multiple
                // of 8 bytes. A 5-byte password yields 8 bytes and 12 Base64 characters; an 8-byte
                // password gains a full extra block, giving 16 bytes and 24 characters.
                CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);

                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock writes the padded last block; reading the MemoryStream before it
                // would miss that block.
                cStream.FlushFinalBlock();

                return Convert.ToBase64String(mStream.ToArray());
            }
            catch
            {
                // Any encryption failure yields an empty string rather than an exception.
                return string.Empty;
            }
        }

        /// <summary>
        /// decrypt
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="DecryptStr"></param>
        /// <returns></returns>
        public static string Decrypt(string Key, string DecryptStr)
        {
            // Reverses Encrypt with the same key rule and IV. Bad Base64, a different key or
            // broken padding all end in the catch and return an empty string, which callers cannot
            // tell from an empty original. A short Key is caught here too, since Substring runs
            // inside the try.
            try
            {
                byte[] rgbKey = Encoding.UTF8.GetBytes(Key.Substring(0, 8));
                byte[] rgbIV = IV;
                byte[] inputByteArray = Convert.FromBase64String(DecryptStr);
                DESCryptoServiceProvider DCSP = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream, DCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                cStream.FlushFinalBlock();
                return Encoding.UTF8.GetString(mStream.ToArray());
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Paths are built once from the base directory when Mtd is first used; later changes
        /// affect only code that reads them afterwards.
        /// </summary>
        public static string xmlFilePathMenu = AppDomain.CurrentDomain.BaseDirectory + "\\XML\\Menu.xml";
        public static string xmlFilePathAuthority = AppDomain.CurrentDomain.BaseDirectory + "\\XML\\Auth.xml";
        public static string xmlFilePathMenuAuth = AppDomain.CurrentDomain.BaseDirectory + "\\XML\\MenuAuth.xml";
        /// <summary>
        /// Cached tables start null, so readers must handle null until something assigns them.
        /// </summary>
        public static System.Data.DataTable dtMenu = null;
        public static System.Data.DataTable dtAuthority = null;
        public static System.Data.DataTable dtMenuAuth = null;
        public static bool UseXml = true;
        public static string filePathWordBank = AppDomain.CurrentDomain.BaseDirectory + "\\MultiLanguageXML\\MultiLanguageWordBank.xml";
        public static string filePathMapping = AppDomain.CurrentDomain.BaseDirectory + "\\MultiLanguageXML\\MultiLanguageFormWordMapping.xml";
        public static string filePathWordBankMenuAuth = AppDomain.CurrentDomain.BaseDirectory + "\\MultiLanguageXML\\MultiLanguageWordBankMenuAuth.xml";
        public static System.Data.DataTable dtMultiLanguageWordBank = null;
        public static System.Data.DataTable dtMultiLanguageMapping = null;
        public static System.Data.DataTable dtMultiLanguageWordBankMenuAuth = null;
        /// <summary>
        /// Appends the text with a trailing timestamp to log.txt in the base directory, since an
        /// empty path selects that default and 1 selects append mode.
        /// </summary>
        public static void WriteLog(string str)
        {
            try
            {
                WriteLog(string.Empty, str, 1, true);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// An i of 0 replaces the file content; any other value appends. With AppendTime, the text
        /// gets a space and the time in brackets, then CR LF, so "ok" becomes "ok [yyyy-MM-dd
        /// HH:mm:ss]" on its own line. Exceptions are rethrown after the writer is closed.
        /// </summary>
        public static void WriteLog(string filePath, string str, int i, bool AppendTime)
        {
            if (string.IsNullOrEmpty(filePath))
                filePath = AppDomain.CurrentDomain.BaseDirectory + "log.txt";

            if (!File.Exists(filePath))
            {
                FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                fs.Close();
            }

            StreamWriter sw = i == 0 ? new StreamWriter(filePath) : File.AppendText(filePath);

            try
            {
                StringBuilder s = new StringBuilder(str);
                if (AppendTime)
                    s.Append(" [" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "]");
                s.Append("\r\n");
                sw.Write(s.ToString());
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

        /// <summary>
        /// Writes each list item as its own CR LF line with no timestamp, using the same i rule for
        /// replace or append.
        /// </summary>
        public static void WriteLog(string filePath, List<string> lt, int i)
        {
            if (string.IsNullOrEmpty(filePath))
                filePath = AppDomain.CurrentDomain.BaseDirectory + "log.txt";

            if (!File.Exists(filePath))
            {
                FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                fs.Close();
            }

            StreamWriter sw = i == 0 ? new StreamWriter(filePath) : File.AppendText(filePath);

            try
            {
                foreach (string str in lt)
                {
                    sw.Write(str + "\r\n");
                }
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

        /// <summary>
        /// Process-wide list of hidden menus, also exposed through B_Api.ArrHideMenu, whose getter
        /// recreates it if it is set to null.
        /// </summary>
        public static ArrayList ArrHideMenu = new ArrayList();

        public static string Language
        {
            get { return _Language; }
            set { _Language = value; }
        }
        public static bool IsUseFinger = false;
        public static bool IsFingerLogin = false;
        public static bool IsFingerRegister = false;
        public static int EnrollCount = 3;
        public static int LowestQuality = 60;
        /// <summary>
        /// Fixed 8-byte initialization vector shared by Encrypt and Decrypt; both must use the same
        /// one for a round trip to return the original text.
        /// </summary>
        static private byte[] IV = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
        /// <summary>
        /// Default language code, read and written through the Language property.
        /// </summary>
        private static string _Language = "zh-CN";
    }
}
