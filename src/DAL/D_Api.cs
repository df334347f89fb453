/*
 * Builds a WPF menu tree from the menu rows held in Mtd.dtMenu, then turns items on and off as
 * users log in and out, reading group permissions from the t_SYS_UserGroupAuthority tables through
 * db, D_Auth and D_Management. GenerateMenu must run first because it stores the root in
 * Mtd.mRootWPF, which GetMenu, SetAuthorityWPFMenu, Logout and the SA reset all walk later. A
 * successful Login enables each item that appears in the user's menu permissions, sets the
 * visibility of the SA-only items and raises FormAuthCheck. Logout clears the user fields and
 * falls back to the default groups' permissions. Clicking a nested item passes its menu number and
 * the group's permission tree to MenuClick, and MenuSetLanguage re-reads headers from application
 * resources and moves the check mark to the item matching Mtd.Language.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using UserAuthority.Common;

namespace UserAuthority.DAL
{
    /// <summary>
    /// 用户权限管理的外部接口
    /// </summary>
    public class D_Api : D_Common
    {
        /// <summary>
        /// Every query in this class runs through this instance via ExecuteDataTable.
        /// </summary>
        UserAuthority.dbHelper.DB db = new UserAuthority.dbHelper.DB();
        /// <summary>
        /// 菜单点击回调
        /// </summary>
        public DelegEventMenuClick MenuClick;
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside a '...' SQL literal, e.g. a'b
            // becomes a''b; null stays null, which String.Format then writes as nothing.
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// 获取全部菜单数据
        /// </summary>
        /// <returns></returns>
        private DataTable GetAllMenu()
        {
            try
            {
                // Works on a filtered copy made by ToTable, so the shared menu table itself is not
                // changed.
                DataView dv = new DataView(UserAuthority.Common.Mtd.dtMenu);
                dv.RowFilter = "IsValid = 1 and Type = 1";
                // The sorted copy matters: the views in LoadSubMenu have no sort of their own, so
                // siblings come out in this Sort order.
                dv.Sort = "Sort";
                return dv.ToTable();
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取SA账号独享的一级菜单
        /// </summary>
        /// <returns>SA账号独享的一级菜单菜单编号列表</returns>
        private DataTable GetMenuSa()
        {
            StringBuilder sb = new StringBuilder();
            // Menu-level rows (AuthNo null) granted to the sa group whose MenuNo no other group
            // holds at menu level, i.e. the menus that only sa has.
            sb.AppendLine(@"
            select MenuNo from t_SYS_UserGroupAuthority where UserGroupNo='sa' and AuthNo is null and MenuNo not in (
select MenuNo from t_SYS_UserGroupAuthority where UserGroupNo != 'sa' and AuthNo is null group by MenuNo) 
");
            return db.ExecuteDataTable(sb.ToString());
        }
        private List<string> GetMenuSaList()
        {
            // A null result gives an empty list, which SaLoginResetMenu treats as nothing to do.
            DataTable dt = GetMenuSa();
            List<string> listMenu = new List<string>();
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    listMenu.Add(row["MenuNo"].ToString());
                }
            }
            return listMenu;
        }
        /// <summary>
        /// 加载菜单
        /// </summary>
        /// <param name="mRoot"></param>
        public void GenerateMenu(ref Menu mRoot)
        {
            try
            {
                if (mRoot == null)
                {
                    MessageBox.Show("mroot is null");
                    return;
                }

                // Stored before the data check, so GetMenu and the permission methods see this
                // root even when no menu rows load.
                UserAuthority.Common.Mtd.mRootWPF = mRoot;
                DataTable dtMenu = GetAllMenu();
                // Nothing is built when there are no valid type-1 rows; the user only sees a
                // message box.
                if (dtMenu == null || dtMenu.Rows.Count < 1)
                {
                    MessageBox.Show("dtmenu is null");
                    return;
                }
                List<string> listMenu = GetMenuSaList();
                MenuItem topMenu = null;
                // Top-level rows are those whose ParentMenuNo is '0'; topMenu starts null because
                // root items go straight into mRoot and never use it.
                LoadSubMenu(ref mRoot, ref topMenu, "0", dtMenu, listMenu);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 递归加载菜单
        /// </summary>
        /// <returns></returns>
        private void LoadSubMenu(ref Menu mRoot, ref MenuItem topMenu, string inFatherId, DataTable pDtMenu, List<string> pMenuSa)
        {
            try
            {
                DataView dv = new DataView(pDtMenu);
                // Selects the direct children of inFatherId; each child then becomes the parent
                // for the next recursive call, so the depth of the tree follows the data.
                dv.RowFilter = "ParentMenuNo='" + inFatherId + "'";
                foreach (DataRowView drv in dv)
                {
                    MenuItem menuItem = new MenuItem();
                    menuItem.Name = drv["MenuNo"].ToString();
                    menuItem.Header = drv["MenuText"].ToString();
                    // The tag holds "MenuNo|WordCode".
                    menuItem.Tag = drv["MenuNo"].ToString() + "|" + drv["WordCode"].ToString();
                    // IsDefaultDisplay sets the initial visibility, but a name listed in
                    // Mtd.ArrHideMenu is collapsed even when this says visible.
                    if (drv["IsDefaultDisplay"].ToString().Trim() == "1")
                    {
                        menuItem.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        menuItem.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    if (Mtd.ArrHideMenu != null && Mtd.ArrHideMenu.Count > 0)
                    {
                        int idx = Mtd.ArrHideMenu.IndexOf(menuItem.Name);
                        if (idx > -1)
                        {
                            menuItem.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                    // This initial enabled state is overwritten later by SetAuthorityWPFMenu at
                    // login or by _SetMenuAuthDefault at logout.
                    menuItem.IsEnabled = drv["IsDefaultEnable"].ToString().Trim() == "1";
                    if (inFatherId == "0")
                    {
                        mRoot.Items.Add(menuItem);
                    }
                    else
                    {
                        // Children of M023 and MI0502 map their MenuNo to a culture name, and the
                        // item whose culture equals Mtd.Language starts checked.
                        if (drv["ParentMenuNo"].ToString().Trim() == "M023" || drv["ParentMenuNo"].ToString().Trim() == "MI0502")
                        {
                            string lan = "";
                            switch (drv["MenuNo"].ToString().Trim())
                            {
                                case "M024":
                                    lan = "zh-CN";
                                    break;
                                case "M025":
                                    lan = "zh-TW";
                                    break;
                                case "M026":
                                    lan = "en-US";
                                    break;
                                case "M027":
                                    lan = "id-ID";
                                    break;
                                case "M028":
                                    lan = "vi-VN";
                                    break;
                                case "M053":
                                    lan = "th-TH";
                                    break;
                                case "M061":
                                    lan = "ko-KR";
                                    break;
                                case "M062":
                                    lan = "es-ES";
                                    break;
                                default:
                                    // An unlisted child with a non-empty WordCode has its Tag
                                    // replaced by the WordCode alone, and MenuSetLan later
                                    // compares that Tag with Mtd.Language; here lan takes the
                                    // MenuNo instead.
                                    if (drv["WordCode"] != null && drv["WordCode"].ToString() != "")
                                    {
                                        lan = drv["MenuNo"].ToString().Trim();
                                        menuItem.Tag = drv["WordCode"].ToString();
                                    }
                                    break;
                            }
                            if (lan == Mtd.Language)
                            {
                                menuItem.IsChecked = true;
                            }
                        }
                        // Only nested items get this handler, so top-level items never raise
                        // MenuClick.
                        menuItem.Click += new RoutedEventHandler(menu_Click);
                        topMenu.Items.Add(menuItem);
                    }

                    // Recursing with the new item as topMenu attaches the grandchildren to it; a
                    // row whose MenuNo leads back to one of its ancestors would make this
                    // recursion never end.
                    LoadSubMenu(ref mRoot, ref menuItem, drv["MenuNo"].ToString(), pDtMenu, pMenuSa);
                }
            }
            catch (Exception ex)
            {
                // Errors are shown and swallowed, so GenerateMenu returns normally and the items
                // added so far stay in the menu.
                System.Windows.MessageBox.Show(ex.ToString());
            }

        }
        /// <summary>
        /// 调用者的点击事件
        /// </summary>
        public event DelegEvent menu_click_deleg_event;
        /// <summary>
        /// 菜单点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mi = sender as MenuItem;
                if (mi != null)
                {
                    // Every generated item gets a Tag, so only items added elsewhere without a Tag
                    // are skipped here.
                    if (mi.Tag != null)
                    {
                        if (MenuClick != null)
                        {
                            //用户当菜单的权限信息
                            List<Model.AuthModel> ListAuthModel = GetAuthByMenuNo(mi.Name);
                            // The list is built for the logged-in group; when no group is set it
                            // is empty rather than null.
                            MenuClick(mi.Name, ListAuthModel);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 递归获取下级权限
        /// </summary>
        /// <param name="pAuth"></param>
        /// <param name="pDtAuth"></param>
        private void GetChildAuth(ref Model.AuthModel pAuth, DataTable pDtAuth)
        {
            try
            {
                // Collects the rows whose ParentAuthNo equals this node's AuthNo and builds each
                // child's subtree before adding the child, depth first.
                DataView dv = new DataView(pDtAuth);
                dv.RowFilter = "ParentAuthNo='" + pAuth.AuthNo + "'";
                foreach (DataRowView drv in dv)
                {
                    Model.AuthModel authModelNew = new Model.AuthModel();
                    authModelNew.AuthNo = drv["AuthNo"].ToString();
                    authModelNew.ParentNo = drv["ParentAuthNo"].ToString();
                    // The child list is created only when a child exists, so a leaf keeps whatever
                    // ListChildAuth the model starts with.
                    if (pAuth.ListChildAuth == null)
                    {
                        pAuth.ListChildAuth = new List<Model.AuthModel>();
                    }
                    GetChildAuth(ref authModelNew, pDtAuth);
                    pAuth.ListChildAuth.Add(authModelNew);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 窗体权限初始化
        /// </summary>
        public static event DelegEvent FormAuthInit;
        /// <summary>
        /// 窗体权限检查
        /// </summary>
        public static event DelegEvent FormAuthCheck;

        /// <summary>
        /// 菜单切换语言
        /// </summary>
        /// <param name="mRoot"></param>
        public void MenuSetLanguage(ref Menu mRoot)
        {
            // Walks every top-level item and its descendants; mRoot must not be null.
            foreach (MenuItem mi in mRoot.Items)
            {
                MenuSetLan(mi);
            }

        }
        private void MenuSetLan(MenuItem mi)
        {
            // The item's Name is the resource key: a resource that is found replaces the header,
            // and otherwise the header stays as it was.
            mi.Header = System.Windows.Application.Current.TryFindResource(mi.Name) != null ? System.Windows.Application.Current.TryFindResource(mi.Name).ToString() : mi.Header;
            // Children are handled before this item's own check, so nested language items are
            // updated first.
            foreach (MenuItem mi2 in mi.Items)
            {
                MenuSetLan(mi2);
            }
            // Uses the same MenuNo-to-culture table as LoadSubMenu, and other items fall back to
            // their Tag; for a language child whose Tag became its WordCode, say fr-FR, that Tag
            // is compared directly with Mtd.Language.
            string lan = "";
            switch (mi.Name.Trim())
            {
                case "M024":
                    lan = "zh-CN";
                    break;
                case "M025":
                    lan = "zh-TW";
                    break;
                case "M026":
                    lan = "en-US";
                    break;
                case "M027":
                    lan = "id-ID";
                    break;
                case "M028":
                    lan = "vi-VN";
                    break;
                case "M053":
                    lan = "th-TH";
                    break;
                case "M061":
                    lan = "ko-KR";
                    break;
                case "M062":
                    lan = "es-ES";
                    break;
                default:
                    if (mi.Tag != null)
                    {
                        lan = mi.Tag.ToString();
                    }
                    break;
            }
            // On a match, every sibling under the same parent MenuItem is unchecked before this
            // item is checked, so at most one sibling stays checked; a top-level item has a Menu
            // as its parent, so no siblings are cleared for it.
            if (lan == Mtd.Language)
            {
                MenuItem pmi = mi.Parent as MenuItem;
                if (pmi != null)
                {
                    foreach (MenuItem pmi2 in pmi.Items)
                    {
                        pmi2.IsChecked = false;
                    }
                }
                mi.IsChecked = true;
            }
        }

        /// <summary>
        /// 根据菜单编号获取菜单节点对象
        /// </summary>
        /// <param name="pMenuNo">菜单编号</param>
        /// <returns></returns>
        public MenuItem GetMenu(string pMenuNo)
        {
            try
            {
                // Returns null until GenerateMenu has stored a root.
                if (Mtd.mRootWPF == null)
                {
                    return null;
                }
                foreach (MenuItem mi in Mtd.mRootWPF.Items)
                {
                    // Searches depth first in item order; the first item whose Name equals pMenuNo
                    // exactly is returned.
                    MenuItem miCurrent = GetMenuRecursion(pMenuNo, mi);
                    if (miCurrent != null)
                    {
                        return miCurrent;
                    }
                }
                return null;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 递归处理
        /// </summary>
        /// <param name="pMenuNo"></param>
        /// <param name="pMi"></param>
        /// <returns></returns>
        private MenuItem GetMenuRecursion(string pMenuNo, MenuItem pMi)
        {
            try
            {
                if (pMi.Name == pMenuNo)
                {
                    return pMi;
                }
                foreach (MenuItem mi in pMi.Items)
                {
                    MenuItem miCurrent = GetMenuRecursion(pMenuNo, mi);
                    if (miCurrent != null)
                    {
                        return miCurrent;
                    }
                }
                return null;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// SA账户重置菜单
        /// </summary>
        private void SaLoginResetMenu()
        {
            try
            {
                // Does nothing before GenerateMenu has run or when no menu is sa-only.
                if (Mtd.mRootWPF == null)
                {
                    return;
                }
                List<string> listMenu = GetMenuSaList();
                if (listMenu.Count < 1)
                {
                    return;
                }
                foreach (MenuItem mi in Mtd.mRootWPF.Items)
                {
                    _SaLoginResetMenu(mi, listMenu);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 递归处理
        /// </summary>
        /// <param name="pMi"></param>
        /// <param name="pMenuSa"></param>
        private void _SaLoginResetMenu(MenuItem pMi, List<string> pMenuSa)
        {
            try
            {
                // Only sa-only items are touched: they are shown for the user name supportadmin,
                // compared after trimming and lowercasing, and collapsed for anyone else,
                // including a logged-out user with an empty name; all other items keep their
                // visibility.
                if (pMenuSa.IndexOf(pMi.Name) >= 0)
                {
                    if (Mtd.UserName.ToLower().Trim() == "supportadmin")
                    {
                        pMi.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        pMi.Visibility = Visibility.Collapsed;
                    }
                }
                foreach (MenuItem mi in pMi.Items)
                {
                    _SaLoginResetMenu(mi, pMenuSa);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 菜单权限检查
        /// </summary>
        /// <param name="pMenuNo"></param>
        /// <returns></returns>
        private bool CheckMenuAuth(string pMenuNo)
        {
            try
            {
                // True when at least one valid group mapped to Mtd.UserName has a menu-level row
                // (AuthNo null) for pMenuNo.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(@"select id from t_SYS_UserGroupAuthority where UserGroupNo in ( ");
                sb.AppendLine(@"	select distinct t1.UserGroupNo from t_SYS_UserGroupMapping t1 ");
                sb.AppendLine("left join t_SYS_UserGroup t2 on t1.UserGroupNo = t2.UserGroupNo ");
                sb.AppendFormat("where t2.IsValid = 1 and t1.UserName='{0}' ", EscapeSql(Mtd.UserName));
                sb.AppendFormat(@") and MenuNo='{0}' and AuthNo is null ", EscapeSql(pMenuNo));
                DataTable dt = db.ExecuteDataTable(sb.ToString());
                if (dt != null && dt.Rows.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 根据WPF的菜单来设置
        /// </summary>
        public void SetAuthorityWPFMenu()
        {
            try
            {
                // Returns the menu numbers the current user may use, or the default groups' menus
                // when no user name is set.
                D_Auth da = new D_Auth();
                DataTable dtAuth = da.GetAuthorityMenu(); //读取当前登陆账号拥有权限的菜单
                // Requires GenerateMenu to have run; each item at every depth is enabled only if
                // its Name appears in dtAuth.
                foreach (MenuItem mi in UserAuthority.Common.Mtd.mRootWPF.Items)
                {
                    _SetMenuAuthDefaultRecursion(mi, dtAuth);
                }

                //窗体权限检查
                if (FormAuthCheck != null) FormAuthCheck(null);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 登出系统
        /// </summary>
        public void Logout()
        {
            try
            {
                //重置登录人信息
                Mtd.UserNo = string.Empty;
                Mtd.UserName = string.Empty;
                Mtd.UserNickName = string.Empty;
                Mtd.UserGroupNo = string.Empty;
                // Order matters: the user fields are cleared first, so _SetMenuAuthDefault applies
                // the default permissions and SaLoginResetMenu collapses the sa-only items for the
                // now empty name; FormAuthInit is raised last, with a null argument.
                _SetMenuAuthDefault(Mtd.mRootWPF);//设置菜单默认权限
                SaLoginResetMenu();
                if (FormAuthInit != null)
                {
                    FormAuthInit(null);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 菜单权限检查
        /// </summary>
        /// <param name="pMenuNo">菜单编号</param>
        /// <param name="pDtAuth">所有登陆账号拥有具权限菜单</param>
        /// <returns></returns>
        private bool _CheckMenuAuthExists(string pMenuNo, DataTable pDtAuth)
        {
            try
            {
                // Null or blank input, a null table or an empty table gives false, which disables
                // the item.
                if (string.IsNullOrWhiteSpace(pMenuNo) || pDtAuth == null || pDtAuth.Rows.Count < 1)
                {
                    return false;
                }
                foreach (DataRow dr in pDtAuth.Rows)
                {
                    // Compares the trimmed MenuNo exactly; the first hit returns, so duplicate
                    // rows coming from several groups do no harm.
                    if (dr["MenuNo"].ToString().Trim() == pMenuNo)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 菜单权限递归处理
        /// </summary>
        /// <param name="mi"></param>
        /// <param name="_dt"></param>
        private void _SetMenuAuthDefaultRecursion(System.Windows.Controls.MenuItem mi, DataTable _dt)
        {
            // Permission alone decides IsEnabled for every item, replacing the IsDefaultEnable
            // value set by GenerateMenu.
            mi.IsEnabled = _CheckMenuAuthExists(mi.Name, _dt);
            // With NoAuthForceExit set to Y, the exit items are always disabled and the re-login
            // items always enabled, whatever the table says.
            if (ConfigurationManager.AppSettings["NoAuthForceExit"] != null && ConfigurationManager.AppSettings["NoAuthForceExit"].Trim() == "Y")
            {
                if (mi.Name.Trim() == "M031" || mi.Name.Trim() == "MI0107")//退出
                {
                    mi.IsEnabled = false;
                }
                else if (mi.Name.Trim() == "M032" || mi.Name.Trim() == "MI0106") //重新登陆
                {
                    mi.IsEnabled = true;
                }
            }
            foreach (MenuItem mi2 in mi.Items)
            {
                _SetMenuAuthDefaultRecursion(mi2, _dt);
            }
        }

        /// <summary>
        /// 菜单权限-->设置菜单默认权限
        /// </summary>
        private void _SetMenuAuthDefault(Menu mRoot)
        {
            try
            {
                D_Management dm = new D_Management();
                // Fetched before the null check below, so this query runs even when there is no
                // root.
                DataTable dt = dm.GetGroupAuthDefault();//默认已经勾选的菜单
                // When no default permissions exist, every permission-gated item is disabled.
                if (mRoot == null)
                {
                    return;
                }
                foreach (MenuItem mi in mRoot.Items)
                {
                    _SetMenuAuthDefaultRecursion(mi, dt);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 用户登陆
        /// </summary>
        public void Login()
        {
            // An empty user name is passed on to the login form.
            bool isLogin = false;
            LoginIn("", ref isLogin);
        }
        /// <summary>
        /// 用户登陆
        /// </summary>
        /// <param name="username"></param>
        public void Login(string username)
        {
            bool isLogin = false;
            LoginIn(username, ref isLogin);
        }
        /// <summary>
        /// 用户登陆
        /// </summary>
        /// <param name="username"></param>
        /// <param name="isLogin"></param>
        public void Login(string username, ref bool isLogin)
        {
            LoginIn(username, ref isLogin);
        }
        public void LoginIn(string username, ref bool isLogin)
        {
            try
            {
                // Mtd.IsUseFinger picks which of the two login forms is shown; both forms receive
                // the preset user name.
                FormsStyle2.frm_template frmLogin = null;
                if (Mtd.IsUseFinger)
                    frmLogin = new UserAuthority.FormsStyle2.frm_LoginFinger(username);
                else
                    frmLogin = new FormsStyle2.frm_LoginComboBox(username);
                // Disposed once closed; its DialogResult stays readable.
                using (frmLogin) frmLogin.ShowDialog();
                // On OK, the menu is enabled from the new user's permissions and the sa-only items
                // are reset; isLogin reports the outcome to the caller.
                if (frmLogin.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    SetAuthorityWPFMenu();
                    SaLoginResetMenu();
                    isLogin = true;
                    //窗体权限检查
                    if (FormAuthCheck != null) FormAuthCheck(null);
                }
                else
                {
                    isLogin = false;
                    // On cancel with NoAuthForceExit set to Y and nobody logged in, the process
                    // exits with code 0; otherwise any earlier login stays in place and only the
                    // sa-only items are reset.
                    if (ConfigurationManager.AppSettings["NoAuthForceExit"] != null && ConfigurationManager.AppSettings["NoAuthForceExit"].Trim() == "Y")
                    {
                        if (Mtd.UserName.Trim() == "")
                        {
                            System.Environment.Exit(0);
                        }
                    }
                    SaLoginResetMenu();
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 当前登录用户所具有的菜单权限
        /// </summary>
        /// <param name="MenuNo"></param>
        /// <returns></returns>
        public List<Model.AuthModel> GetAuthByMenuNo(string MenuNo, string UserGroupNo = "")
        {
            try
            {
                List<Model.AuthModel> ListAuthModel = new List<Model.AuthModel>();
                // Returns an empty list, not null, when no group is logged in, even if a
                // UserGroupNo argument is given.
                if (!string.IsNullOrWhiteSpace(Mtd.UserGroupNo))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("SELECT [UserGroupNo] ,[MenuNo] ,[AuthNo] ,[ParentAuthNo] ,[AuthType]  FROM [t_SYS_UserGroupAuthority] ");
                    // An explicit UserGroupNo overrides the logged-in group, and the AuthNo is not
                    // null filter keeps only permission rows, not menu-level ones.
                    sb.AppendFormat("where UserGroupNo='{0}' and MenuNo='{1}' and AuthNo is not null", EscapeSql(string.IsNullOrWhiteSpace(UserGroupNo) ? Mtd.UserGroupNo : UserGroupNo), EscapeSql(MenuNo));
                    DataTable dt = db.ExecuteDataTable(sb.ToString());
                    DataView dv = new DataView(dt);
                    // Roots are the rows with ParentAuthNo '0'; for example, rows A(0), B(A) and
                    // C(B) give one root A, whose child B has child C.
                    dv.RowFilter = "ParentAuthNo='0'";
                    foreach (DataRowView drv in dv)
                    {
                        Model.AuthModel authModelNew = new Model.AuthModel();
                        authModelNew.AuthNo = drv["AuthNo"].ToString();
                        authModelNew.ParentNo = drv["ParentAuthNo"].ToString();
                        GetChildAuth(ref authModelNew, dt);
                        ListAuthModel.Add(authModelNew);
                    }
                }
                return ListAuthModel;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 菜单点击事件
        /// </summary>
        /// <param name="MenuNo"></param>
        /// <param name="ListAuthModel"></param>
        public delegate void DelegEventMenuClick(string MenuNo, List<Model.AuthModel> ListAuthModel);
        /// <summary>
        /// Signature for FormAuthInit, FormAuthCheck and menu_click_deleg_event; this class raises
        /// the first two with a null argument.
        /// </summary>
        public delegate void DelegEvent(string[] Parameter);
    }
}
