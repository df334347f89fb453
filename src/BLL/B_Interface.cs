/*
 * Business-layer pass-through to D_Interface for menus, form-permission events, permission checks
 * and login. Each method forwards to the D_Interface held in du, and the catch blocks rethrow with
 * throw;, which keeps the original stack trace. Unlike B_Api, nothing is logged or replaced by a
 * default value, and every failure reaches the caller.
 */
using UserAuthority.DAL;
namespace UserAuthority.BLL
{
    public class B_Interface
    {
        D_Interface du = new D_Interface();

        public void SetAuthorityWPFMenu()
        {
            try
            {
                du.SetAuthorityWPFMenu();
            }
            catch
            {
                throw;
            }
        }

        public void GenerateMenu(ref System.Windows.Controls.Menu mRoot)
        {
            try
            {
                du.GenerateMenu(ref mRoot);
            }
            catch
            {
                throw;
            }
        }

        public void SetMenuClickDelegentEvent(D_Interface.DelegEvent pDelegEvent)
        {
            try
            {
                // Subscribes on this instance's D_Interface only, while FormAuthInit and
                // FormAuthCheck below are static events shared by all D_Interface objects in the
                // process.
                du.menu_click_deleg_event += pDelegEvent;
            }
            catch
            {
                throw;
            }
        }

        public void SetFormAuthInitDelegentEvent(D_Interface.DelegEvent pDe)
        {
            try
            {
                D_Interface.FormAuthInit += pDe;
            }
            catch
            {
                throw;
            }
        }

        public void SetFormAuthCheckDelegentEvent(D_Interface.DelegEvent pDe)
        {
            try
            {
                D_Interface.FormAuthCheck += pDe;
            }
            catch
            {
                throw;
            }
        }

        public void MenuSetLanguage(ref System.Windows.Controls.Menu mRoot)
        {
            try
            {
                du.MenuSetLanguage(ref mRoot);
            }
            catch
            {
                throw;
            }
        }

        public System.Windows.Controls.MenuItem GetMenu(string pMenuNo)
        {
            try
            {
                return du.GetMenu(pMenuNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns D_Interface's verdict for the menu number and permission number pair unchanged;
        /// failures surface as exceptions, not as false.
        /// </summary>
        public bool CheckAuth(string pMenuNo, string pAuthNo)
        {
            try
            {
                return du.CheckAuth(pMenuNo, pAuthNo);
            }
            catch
            {
                throw;
            }
        }

        public void Logout()
        {
            try
            {
                du.Logout();
            }
            catch
            {
                throw;
            }
        }

        public void Login()
        {
            try
            {
                du.Login();
            }
            catch
            {
                throw;
            }
        }
    }
}
