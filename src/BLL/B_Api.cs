/*
 * Business-layer facade over the D_Api data layer for menus, login and permission lookup. Nearly
 * every method forwards to the D_Api held in du. When that call throws, the method logs the
 * exception as a SQL error through the shared Log and returns a neutral value (nothing, null, an
 * empty list or an empty DataTable) instead of rethrowing. GetAuthByUserAndMenuNo is the one
 * method that checks a password itself before asking D_Api for permissions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Data.SqlClient;
using UserAuthority.DAL;
using UserAuthority.Common;
using System.Data;

namespace UserAuthority.BLL
{
    public class B_Api
    {
        /// <summary>
        /// Each B_Api owns its own D_Api, so instance state of the data layer, such as the
        /// MenuClick subscribers, belongs to this B_Api object.
        /// </summary>
        D_Api du = new D_Api();
        /// <summary>
        /// Reads and writes the process-wide Mtd.ArrHideMenu list; the getter replaces a null list
        /// with a new empty one, so after assigning null a read yields an empty list.
        /// </summary>
        public ArrayList ArrHideMenu
        {
            get
            {
                if (Mtd.ArrHideMenu == null)
                {
                    Mtd.ArrHideMenu = new ArrayList();
                }
                return Mtd.ArrHideMenu;
            }
            set
            { Mtd.ArrHideMenu = value; }
        }
        public void SetAuthorityWPFMenu()
        {
            try
            {
                du.SetAuthorityWPFMenu();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SqlError);
                
            }
        }

        public void GenerateMenu(ref Menu mRoot)
        {
            try
            { 
              du.GenerateMenu(ref mRoot);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SqlError);
                
            }
        }

        /// <summary>
        /// Adds the handler to MenuClick on this instance's D_Api only; adding the same handler
        /// twice makes it run twice per click.
        /// </summary>
        public void SetMenuClickDelegentEvent(D_Api.DelegEventMenuClick pDelegEvent)
        {
            try
            {
                du.MenuClick += pDelegEvent;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SqlError);
                
            }
        }

        /// <summary>
        /// FormAuthInit and FormAuthCheck are static events of D_Api, so handlers added here are
        /// shared by every D_Api and B_Api in the process until removed.
        /// </summary>
        public void SetFormAuthInitDelegentEvent(D_Api.DelegEvent pDe)
        {
            try
            {
                D_Api.FormAuthInit += pDe;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SqlError);
                
            }
        }

        public void SetFormAuthCheckDelegentEvent(D_Api.DelegEvent pDe)
        {
            try
            {
                D_Api.FormAuthCheck += pDe;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SqlError);
                
            }
        }

        public void MenuSetLanguage(ref Menu mRoot)
        {
            try
            {
                du.MenuSetLanguage(ref mRoot);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SqlError);
                
            }
        }

        /// <summary>
        /// Returns null when the D_Api lookup throws, so callers must treat null as the failure
        /// case.
        /// </summary>
        public MenuItem GetMenu(string pMenuNo)
        {
            try
            {
               return du.GetMenu(pMenuNo);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SqlError);
                return null;
            }
        }

        public void Logout()
        {
            try
            {
                du.Logout();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SqlError);
                
            }
        }

        public void Login()
        {
            try
            {
                du.Login();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SqlError);
                
            }
        }

        public void Login(string username)
        {
            try
            {
                du.Login(username);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SqlError);
                
            }
        }

        /// <summary>
        /// Login
        /// </summary>
        /// <param name="username"></param>
        /// <param name="isLogin"></param>
        public void Login(string username, ref bool isLogin)
        {
            // isLogin passes straight through by reference; if D_Api throws, the exception is only
            // logged and the flag keeps whatever value it held at that point.
            try
            {
                du.Login(username, ref isLogin);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SqlError);
                
            }
        }

        /// <summary>
        /// According to the menu number to obtain menu permissions
        /// </summary>
        /// <param name="MenuNo"></param>
        /// <returns></returns>
        public List<UserAuthority.Model.AuthModel> GetAuthByMenuNo( string MenuNo)
        { 
            try
            {
            // Passes an empty group number. GetAuthByUserAndMenuNo passes the group of a verified
            // account instead.
            return du.GetAuthByMenuNo(MenuNo, "");
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SqlError);
                return new List<UserAuthority.Model.AuthModel>(); 
            }
        }

        /// <summary>
        /// Use account password and number to get permissions to determine
        /// </summary>
        /// <param name="UserNo"></param>
        /// <param name="UserPwd"></param>
        /// <param name="MenuNo"></param>
        /// <returns></returns>
        public List<UserAuthority.Model.AuthModel> GetAuthByUserAndMenuNo(string UserNo, string UserPwd, string MenuNo)
        {
            try
            {
                List<UserAuthority.Model.AuthModel> aml = new List<Model.AuthModel>();
                Mtd m = new Mtd();
                D_Login dlg = new D_Login();
                // The using has no braces, so its body is the following if, and the reader is
                // disposed when that block ends or throws. With no matching row, aml stays the
                // empty list created above.
                using (SqlDataReader sdr = dlg.GetLoginInfo(UserNo))
                if (sdr.Read())
                {
                    // The stored Password column must equal the lowercase hex text from Mtd.MD5,
                    // compared case-sensitively. A mismatch gives an empty list, not an error, and
                    // no Mtd session fields are set here.
                    if (sdr["Password"].ToString() != m.MD5(UserPwd))
                    {
                        aml = new List<Model.AuthModel>();
                    }
                    else
                    {
                        String groupno = sdr["UserGroupNo"].ToString();
                        // Permissions are fetched for the group read from the same row, not for
                        // the user number.
                        aml = du.GetAuthByMenuNo(MenuNo, groupno);
                    }
                }
                return aml;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SqlError);
                return new List<UserAuthority.Model.AuthModel>();
            }
        }

        public DataTable GetUser()
        {
            try
            {
                return new B_Login().GetUser();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SqlError);
                return new DataTable();
            }
        }
    }
}
