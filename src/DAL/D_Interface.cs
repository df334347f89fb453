/*
 * Builds a WPF menu tree from menu rows, taken either from an in-memory table or from t_SYS_Menu,
 * and then drives enabling, visibility, language headers and login/logout against that tree.
 * GenerateMenu stores the root Menu in Mtd.mRootWPF and fills it recursively from rows linked by
 * MenuNo and ParentMenuNo. Every later walk uses that shared root, so GenerateMenu must run first.
 * Each actionable item carries a '|'-separated Tag, which menu_Click splits and hands to
 * menu_click_deleg_event subscribers. Logout and a successful Login reapply enabling from a rights
 * table, reset the visibility of items only the 'sa' group holds, and raise the static
 * FormAuthInit or FormAuthCheck events.
 */
#region	using region

using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using UserAuthority.Common;
#endregion

namespace UserAuthority.DAL
{
    /// <summary>
    /// Instances hold only the click event subscribers; the menu root and user state live in Mtd
    /// and are shared by every instance.
    /// </summary>
    public class D_Interface : D_Common
    {
        /// <summary>
        /// Handler shape for all three events: menu clicks pass the split Tag parts, while
        /// FormAuthInit and FormAuthCheck are raised with null.
        /// </summary>
        public delegate void DelegEvent(string[] Parameter);

        #region 菜单generatemenu等方法

        /// <summary>
        /// 获取所有的菜单项
        /// </summary>
        /// <returns></returns>
        private DataTable GetAllMenu()
        {
            try
            {
                // Both branches keep only valid rows, drop MenuType 4 and order by Sort, which
                // sets the order of siblings in the built menu.
                if (Mtd.UseXml)
                {
                    DataView dv = new DataView(Mtd.dtMenu);
                    dv.RowFilter = "IsValid = true and MenuType <> 4";
                    dv.Sort = "Sort";
                    // ToTable copies the filtered, sorted view into a new table, so callers see
                    // only the kept rows in Sort order.
                    return dv.ToTable();
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(@"
  select t3.MenuNo,t3.ParentMenuNo,t3.MenuText,t3.MenuType,t3.TargetForm,t3.TargetFormParameter,t3.ClickEventParameter,t3.Sort from t_SYS_Menu t3 
 where t3.IsValid=1 and t3.MenuType != 4
 order by t3.Sort
");

                    dbHelper.DB dbhpr = new dbHelper.DB();
                    DataTable _dt = dbhpr.ExecuteDataTable(sb.ToString());
                    return _dt;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取仅sa具有能获得的菜单项,当前只有SA可用的功能进行隐藏处理
        /// </summary>
        /// <returns></returns>
        private DataTable GetMenuSa()
        {
            StringBuilder sb = new StringBuilder();
            // A MenuNo qualifies when the 'sa' group has a menu-level row for it (AuthNo null) and
            // no other group has one; rows with AuthNo set are ignored. Example: if 'sa' and one
            // other group both hold menu-level M1, then M1 is excluded.
            sb.AppendLine(@"
            select MenuNo from t_SYS_UserGroupAuthority where UserGroupNo='sa' and AuthNo is null and MenuNo not in (
select MenuNo from t_SYS_UserGroupAuthority where UserGroupNo != 'sa' and AuthNo is null group by MenuNo) 
");
            dbHelper.DB dbhpr = new dbHelper.DB();
            DataTable _dt = dbhpr.ExecuteDataTable(sb.ToString());
            return _dt;
        }

        /// <summary>
        /// 将仅sa可用的菜单查询出，放置于内存List中
        /// </summary>
        /// <returns></returns>
        private List<string> GetMenuSaList()
        {
            // Yields an empty list when the query returns no table or no rows, so callers can test
            // Count.
            DataTable dt = GetMenuSa();
            List<string> ret = new List<string>();
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    ret.Add(dr["MenuNo"].ToString());
                }
            }
            return ret;
        }

        /// <summary>
        /// 菜单生成的逻辑，C为winform使用，WPF为windowsform使用，现有的都用WPF
        /// </summary>
        /// <param name="mRoot"></param>
        public void GenerateMenu(ref Menu mRoot)
        {
            try
            {
                // Shows a message and returns without building when there is no root or no menu
                // rows; exceptions from the queries propagate.
                if (mRoot == null)
                {
                    MessageBox.Show("mroot is null");
                    return;
                }
                // Stored before building, so GetMenu, SaLoginResetMenu, SetAuthorityWPFMenu and
                // Logout all work on this same root.
                Mtd.mRootWPF = mRoot;

                //**********2013/05/02 检索操作员权限 Start ***********
                DataTable _dtm = GetAllMenu();
                if (_dtm == null || _dtm.Rows.Count < 1)
                {
                    MessageBox.Show("dtmenu is null");
                    return;
                }
                //获取sa有，其他人都没有的菜单No
                List<string> ms = GetMenuSaList();
                //**********2013/05/02 检索操作员权限 End ***********
                MenuItem menuItem = null;
                // Starts at parent number "0", the top level; topMenu is null there because
                // top-level items go straight into mRoot.
                LoadSubMenu(ref mRoot, ref menuItem, "0", _dtm, ms);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 菜单处理递归调用
        /// </summary>
        /// <param name="mRoot"></param>
        /// <param name="topMenu"></param>
        /// <param name="inFatherId"></param>
        /// <param name="pDtMenu"></param>
        /// <param name="pMenuSa">sa权限</param>
        private void LoadSubMenu(ref Menu mRoot, ref MenuItem topMenu, string inFatherId, DataTable pDtMenu, List<string> pMenuSa)
        {
            // Depth-first build: each call takes the rows whose ParentMenuNo equals inFatherId,
            // creates one item per row, and recurses with that row's MenuNo as the new parent.
            // Rows whose parent chain never reaches "0" are not added.
            DataView dvSubMeu = new DataView(pDtMenu);

            //检查是否有子菜单项
            dvSubMeu.RowFilter = "ParentMenuNo='" + inFatherId + "'";
            //如果有子菜单 
            MenuItem subm;
            foreach (DataRowView drSubMenu in dvSubMeu)
            {
                //将子菜单添加到菜单类  
                subm = new MenuItem();
                subm.Name = drSubMenu["MenuNo"].ToString();
                subm.Header = drSubMenu["MenuText"].ToString();
                // Top-level items get no Tag and no click handler, whatever their MenuType, so
                // they act only as headers.
                if (inFatherId == "0")
                {
                    mRoot.Items.Add(subm);
                }
                else
                {
                    //处理菜单打开模式 
                    if (drSubMenu["MenuType"].ToString().Trim() != "0")
                    {
                        if (drSubMenu["MenuType"].ToString().Trim() == "1")
                        {
                            // Example: TargetForm frmA and MenuNo M0101 give the Tag
                            // "1|frmA|M0101", which splits into three parts.
                            subm.Tag = "1" + "|" + drSubMenu["TargetForm"] + "|" + drSubMenu["MenuNo"].ToString();
                        }
                        else if (drSubMenu["MenuType"].ToString().Trim() == "2")
                        {
                            // Type 2 adds the form parameter and so has four parts, e.g.
                            // "2|frmA|x|M0102".
                            subm.Tag = "2" + "|" + drSubMenu["TargetForm"].ToString() + "|" +
                                       drSubMenu["TargetFormParameter"].ToString() + "|" +
                                       drSubMenu["MenuNo"].ToString();
                        }
                        else if (drSubMenu["MenuType"].ToString().Trim() == "3")
                        {
                            // Type 3 carries a click parameter instead of a form; it is compared
                            // with Mtd.Language, so the entry matching the current language starts
                            // checked.
                            subm.Tag = "3" + "|" + drSubMenu["ClickEventParameter"].ToString() + "|" +
                                       drSubMenu["MenuNo"].ToString();

                            //设置语言的菜单需要选中
                            if (drSubMenu["ClickEventParameter"].ToString().Trim() == Mtd.Language)
                            {
                                subm.IsChecked = true;
                            }
                        }

                        //订阅菜单事件
                        subm.Click += menu_Click;
                    }
                    // topMenu is the item created in the caller's loop, so each child attaches to
                    // the parent whose MenuNo it named.
                    topMenu.Items.Add(subm); //添加菜单
                }

                #region 组合菜单，非SA不可见菜单项

                // Items only 'sa' holds start hidden for everyone; SaLoginResetMenu later shows
                // them for the user named superadmin.
                if (pMenuSa.IndexOf(drSubMenu["MenuNo"].ToString()) >= 0)
                {
                    subm.Visibility = Visibility.Collapsed;
                }

                #endregion


                //递归查找子菜单，组合上下级关系
                LoadSubMenu(ref mRoot, ref subm, drSubMenu["MenuNo"].ToString(), pDtMenu, pMenuSa);
            }
        }

        /// <summary>
        /// 登录或注销后，重新设置仅sa可用菜单的可见性
        /// </summary>
        private void SaLoginResetMenu()
        {
            try
            {
                // Does nothing before GenerateMenu has stored a root, or when no sa-only menus
                // exist.
                if (Mtd.mRootWPF == null)
                {
                    return;
                }

                // Re-queries the sa-only list on each call, so changes in group rights made after
                // the menu was built take effect.
                List<string> ms = GetMenuSaList();
                if (ms.Count < 1)
                {
                    return;
                }

                foreach (MenuItem mi in Mtd.mRootWPF.Items)
                {
                    _SaLoginResetMenu(mi, ms);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 仅sa可用菜单可见性设置的递归调用
        /// </summary>
        /// <param name="pMi"></param>
        /// <param name="pMenuSa"></param>
        private void _SaLoginResetMenu(MenuItem pMi, List<string> pMenuSa)
        {
            try
            {
                if (pMenuSa.IndexOf(pMi.Name) >= 0)
                {
                    // Visibility depends on the user name, not the group. Only a name equal to
                    // "superadmin" after trimming and lower-casing shows these items, and the
                    // empty name left by Logout hides them. A null Mtd.UserName would throw here.
                    if (Mtd.UserName.ToLower().Trim() == "superadmin")
                    {
                        pMi.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        pMi.Visibility = Visibility.Collapsed;
                    }
                }

                // Recurses through all descendants, so nested sa-only items are reached even under
                // visible parents.
                foreach (MenuItem subMi in pMi.Items)
                {
                    _SaLoginResetMenu(subMi, pMenuSa);
                }
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region 插入进入菜单点击事件

        /// <summary>
        /// Raised from menu_Click with the Tag split on '|': element 0 is the type code and the
        /// last element is the MenuNo for all three tagged types.
        /// </summary>
        public event DelegEvent menu_click_deleg_event;

        private void menu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem MenuSel = sender as MenuItem;
                if (MenuSel != null && MenuSel.Tag != null)
                {
                    string[] MenuTag = MenuSel.Tag.ToString().Split('|');
                    if (menu_click_deleg_event != null)
                    {
                        menu_click_deleg_event(MenuTag);
                    }
                }
            }
            catch
            {

                throw;
            }
        }

        #endregion

        #region 自定义事件

        /// <summary>
        /// Static, so handlers attached anywhere receive them; Logout raises FormAuthInit and a
        /// successful Login raises FormAuthCheck, both with a null argument.
        /// </summary>
        public static event DelegEvent FormAuthInit;
        public static event DelegEvent FormAuthCheck;

        #endregion

        #region 权限控制相关函数

        /// <summary>
        /// 菜单相关语言设置
        /// </summary>
        /// <param name="mRoot"></param>
        public void MenuSetLanguage(ref Menu mRoot)
        {
            // Must run after GenerateMenu, because each item's Name holds the MenuNo used as the
            // resource key.
            foreach (MenuItem mi in mRoot.Items)
            {
                MenuSetLan(mi);
            }
        }

        /// <summary>
        /// 菜单语言设置递归调用
        /// </summary>
        /// <param name="mi"></param>
        private void MenuSetLan(MenuItem mi)
        {
            // Looks up an application resource keyed by the item's Name; when none is found the
            // Header is kept, so the MenuText from the row is the fallback.
            mi.Header = Application.Current.TryFindResource(mi.Name) != null ? Application.Current.TryFindResource(mi.Name).ToString() : mi.Header;

            foreach (MenuItem item in mi.Items)
            {
                MenuSetLan(item);
            }
            // For a type 3 item whose parameter matches Mtd.Language case-insensitively, this
            // unchecks every sibling first and then checks the item, leaving one checked language
            // per parent. Example: Tag "3|en|M0201" with Mtd.Language "EN" becomes the only
            // checked sibling.
            if (mi.Tag != null)
            {
                string[] tg = mi.Tag.ToString().Split('|');
                if (tg != null && tg.Length > 1)
                {
                    if (tg[0].Trim() == "3")
                    {
                        if (tg[1].Trim().ToLower() == Mtd.Language.Trim().ToLower())
                        {
                            MenuItem pMenu = mi.Parent as MenuItem;
                            if (pMenu != null)
                            {
                                foreach (MenuItem m2 in pMenu.Items)
                                {
                                    m2.IsChecked = false;
                                }
                            }
                            mi.IsChecked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 得到指定菜单的MenuItem实例
        /// </summary>
        /// <param name="pMenuNo"></param>
        /// <returns></returns>
        public MenuItem GetMenu(string pMenuNo)
        {
            try
            {
                // Returns null when no menu has been built or no item matches; the search runs
                // depth-first in menu order and returns the first match.
                if (Mtd.mRootWPF == null)
                {
                    return null;
                }

                foreach (MenuItem mi in Mtd.mRootWPF.Items)
                {
                    MenuItem m2 = GetMenuRecursion(pMenuNo, mi);
                    if (m2 != null)
                    {
                        return m2;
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
        /// 权限控制中的递归子程序
        /// </summary>
        /// <param name="pMenuNo"></param>
        /// <param name="pMi"></param>
        /// <returns></returns>
        private MenuItem GetMenuRecursion(string pMenuNo, MenuItem pMi)
        {
            try
            {
                // Exact, case-sensitive comparison with Name, which GenerateMenu set to the row's
                // MenuNo.
                if (pMi.Name == pMenuNo)
                {
                    return pMi;
                }

                foreach (MenuItem mi in pMi.Items)
                {
                    MenuItem m2 = GetMenuRecursion(pMenuNo, mi);
                    if (m2 != null)
                    {
                        return m2;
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
        /// 设置页面按钮对应的权限可用
        /// 在从frmMainWPF_Loaded事件中调用
        /// 子窗口调用时，窗口加载事件需要判断当前页面的MenuNo是否存在，更多页面需求时，根据实际需要修改这个方法
        /// </summary>
        public void SetAuthorityWPFMenu()
        {
            try
            {
                DataTable _dt = null;

                //**********2013/05/02 检索操作员权限 Start ***********
                D_Auth d = new D_Auth();
                // Enables items whose MenuNo appears in the rows from D_Auth.GetAuthorityMenu and
                // disables all others. Precondition: GenerateMenu has run, since Mtd.mRootWPF is
                // walked directly.
                _dt = d.GetAuthorityMenu();
                //**********2013/05/02 检索操作员权限 End ***********

                //根据权限进行菜单按钮和工具栏按钮的可用性设置
                foreach (MenuItem mi in Mtd.mRootWPF.Items)
                {
                    _SetMenuAuthDefaultRecursion(mi, _dt);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 检查菜单权限，有权限返回true，无权限返回false
        /// </summary>
        /// <param name="pMenuNo"></param>
        /// <param name="pAuthNo"></param>
        /// <returns></returns>
        public bool CheckAuth(string pMenuNo, string pAuthNo)
        {
            try
            {
                // With no user group, every check fails without querying the database.
                if (string.IsNullOrWhiteSpace(Mtd.UserGroupNo))
                {
                    return false;
                }

                //**********2013/05/02 检索操作员权限 Start ***********
                StringBuilder sb = new StringBuilder();
                // The commented-out query inside the string is ignored by SQL. The active query
                // needs two rows within the user's valid groups, possibly from different groups:
                // one with the MenuNo and AuthNo, and one menu-level row with AuthNo null.
                // Example: G1 holds M1/A1 and G2 holds M1/null, so CheckAuth("M1","A1") is true. A
                // null pAuthNo is formatted as an empty string.
                sb.AppendFormat(@"
/*
select id from t_SYS_UserGroupAuthority 
where UserGroupNo in (
    select t1.UserGroupNo from t_SYS_UserGroupMapping t1
        left join t_SYS_UserGroup t2
        on t1.UserGroupNo = t2.UserGroupNo
        where t1.UserName='{0}' and t2.IsValid=1
) and MenuNo='{1}' and AuthNo='{2}'
*/
select id from t_SYS_UserGroupAuthority 
where UserGroupNo in (
    select t1.UserGroupNo from t_SYS_UserGroupMapping t1
        left join t_SYS_UserGroup t2
        on t1.UserGroupNo = t2.UserGroupNo
        where t1.UserName='{0}' and t2.IsValid=1
) and MenuNo='{1}' and AuthNo='{2}' and MenuNo in (
select MenuNo from t_SYS_UserGroupAuthority where UserGroupNo in (
	select t1.UserGroupNo from t_SYS_UserGroupMapping t1
        left join t_SYS_UserGroup t2
        on t1.UserGroupNo = t2.UserGroupNo
        where t1.UserName='{0}' and t2.IsValid=1
) and MenuNo='{1}' and AuthNo is null )
", SqlEscape(Mtd.UserName), SqlEscape(pMenuNo), SqlEscape(pAuthNo));

                dbHelper.DB dbhpr = new dbHelper.DB();
                DataTable _dt = dbhpr.ExecuteDataTable(sb.ToString());
                //**********2013/05/02 检索操作员权限 End ***********

                //如果查询到数据，检查权限成功
                if (_dt != null && _dt.Rows.Count > 0)
                {
                    return true;
                }
                //如果没有查询到数据，检查失败
                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="pValue"></param>
        /// <returns></returns>
        private static string SqlEscape(string pValue)
        {
            // Doubles each single quote so the value fits inside the quoted literals the queries
            // build; null passes through, and string.Format then writes it as empty.
            return pValue == null ? null : pValue.Replace("'", "''");
        }


        /// <summary>
        /// 注销登录
        /// </summary>
        public void Logout()
        {
            try
            {
                
                // Clears the user fields first, so the later steps see no user: SaLoginResetMenu
                // hides sa-only items and CheckAuth returns false.
                Mtd.UserNo = string.Empty;
                Mtd.UserName = string.Empty;
                Mtd.UserNickName = string.Empty;
                Mtd.UserGroupNo = string.Empty;

                // Applies the default group rights from D_Management.GetGroupAuthDefault to the
                // whole menu.
                _SetMenuAuthDefault(Mtd.mRootWPF);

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
        /// 判断菜单权限是否包含在pdtauth中
        /// </summary>
        /// <param name="pMenuNo"></param>
        /// <param name="pDtAuth"></param>
        /// <returns></returns>
        private bool _CheckMenuAuthExists(string pMenuNo, DataTable pDtAuth)
        {
            try
            {
                // Compares the trimmed MenuNo with pMenuNo as given; an empty name or a null or
                // empty table gives false, which disables the item.
                if (string.IsNullOrWhiteSpace(pMenuNo) || pDtAuth == null || pDtAuth.Rows.Count < 1)
                {
                    return false;
                }

                foreach (DataRow dr in pDtAuth.Rows)
                {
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
        /// 菜单权限设置
        /// </summary>
        /// <param name="mi"></param>
        /// <param name="_dt"></param>
        private void _SetMenuAuthDefaultRecursion(MenuItem mi, DataTable _dt)
        {
            //**********2013/05/02 检索操作员权限 Start ***********
            mi.IsEnabled =  (_CheckMenuAuthExists(mi.Name.ToString(), _dt));
            //**********2013/05/02 检索操作员权限 End ***********
            //2014/12/09 add 因设置禁用常规管理和切换操作员菜单，进入系统后没有操作菜单，
            //导致需禁用的菜单禁用，需要开启的菜单无法登录，特殊处理，
            //需求为从此配置进入的人员，登录后，可操作全部菜单（实质为sa功能）
            if ((ConfigurationManager.AppSettings["NoAuthForceExit"] != null) && ConfigurationManager.AppSettings["NoAuthForceExit"].Trim() == "Y")
            {
                // When NoAuthForceExit is "Y", items M031 and M032 override the rights table after
                // it is applied, on every pass including logout.
                if (mi.Name.Trim() == "M031")
                {
                    mi.IsEnabled = false;
                }
                else if (mi.Name.Trim() == "M032")
                {
                    mi.IsEnabled = true;
                }
            }


            // Each child is set from the table on its own, so a child can be enabled under a
            // disabled parent.
            foreach (MenuItem subMi in mi.Items)
            {
                _SetMenuAuthDefaultRecursion(subMi, _dt);
            }
        }

        /// <summary>
        /// 登出方法
        /// </summary>
        /// <param name="mRoot"></param>
        private void _SetMenuAuthDefault(Menu mRoot)
        {
            try
            {
                //**********2013/05/02 检索操作员权限 Start ***********
                D_Management d = new D_Management();
                DataTable _dt = d.GetGroupAuthDefault();
                //**********2013/05/02 检索操作员权限 End ***********
                if (mRoot == null)
                {
                    // Returns quietly when called before GenerateMenu has set a root.
                    return;
                }

                foreach (MenuItem mi in mRoot.Items)
                {
                    _SetMenuAuthDefaultRecursion(mi, _dt);
                }

            }
            catch
            {
                throw;
            }
        }
       
        /// <summary>
        /// 登录方法
        /// </summary>
        public void Login()
        {
            try
            {
                // The dialog is shown modally; its DialogResult is read after the using block, and
                // only OK leads to rights being applied.
                FormsStyle2.frm_LoginFinger loginform = new UserAuthority.FormsStyle2.frm_LoginFinger();
                using (loginform) loginform.ShowDialog();
                if (loginform.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    // Order matters here: enabling from the user's rights comes first, then
                    // sa-only visibility, which reads Mtd.UserName, then FormAuthCheck for
                    // subscribers.
                    SetAuthorityWPFMenu();
                    SaLoginResetMenu();
                    if (FormAuthCheck != null)
                    {
                        FormAuthCheck(null);
                    }
                }
                else
                {
                    #region---------------2014/12/09 add 进入操作员管理和切换操作员界面，登录后强制退出用户-----------------
                    // On any result other than OK with NoAuthForceExit set to "Y", the process
                    // exits if no user name is set; a cancel while a user is still logged in keeps
                    // that session.
                    if ((ConfigurationManager.AppSettings["NoAuthForceExit"] != null) && ConfigurationManager.AppSettings["NoAuthForceExit"].Trim() == "Y")
                    {
                        if (UserAuthority.Common.Mtd.UserName.Trim() == "")
                        {
                            System.Environment.Exit(0);
                        }
                    }
                    #endregion
                }
            }
            catch
            {

                throw;
            }

        }
        
        #endregion

        #region 菜单自动生成机制

        /// <summary>
        /// 自动生成菜单
        /// </summary>
        public void GenerateMenuNew()
        {
            try
            {
            }
            catch
            {
               
                throw;
            }
        }
        #endregion
    }
}
