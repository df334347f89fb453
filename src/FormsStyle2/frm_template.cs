/*
 * Base form for the application's windows: it sizes fonts, applies translated captions, and saves
 * and restores window size and state, all through one settings file. The constructor scales fonts
 * once, and the Load handler scales them again, restores the saved size and state and then
 * translates captions. Font size is shared by every form in the file's "Form" section, changed by
 * the A+ and A- buttons, and applied by recursively walking the control tree. Size and state go
 * into a section named after the form and are written from WndProc as the window changes. Captions
 * come from a word table fetched by form name and matched to controls, grid columns and strip
 * items by their Name.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using UserAuthority.BLL;
using UserAuthority.Common;

namespace UserAuthority.FormsStyle2
{
    public partial class frm_template : Form
    {

        /// <summary>
        /// Static, so every form reads and writes the same file in the application's base
        /// directory.
        /// </summary>
        public static string path = AppDomain.CurrentDomain.BaseDirectory + "Setting.ini";
        public frm_template()
        {
            InitializeComponent();

            // A derived form's constructor body runs after this one, so controls it adds are not
            // created yet; the Load-time pass through fromInitialize resizes them.
            FontSizeChange(this);

            // The handler runs on first show, once derived constructors have built their controls
            // and set the form's Name, which SetFormSize and SetLanguage key on.
            Load += this.AfterLoad;
        }

        /// <summary>
        /// Handlers receive a string array whose meaning is left to the subscribers.
        /// </summary>
        public delegate void DelegEvent(string[] p);
        public event DelegEvent delegEventCommon;

        /// <summary>
        /// Does nothing when no handler is attached; any exception from a handler passes through to
        /// the caller unchanged.
        /// </summary>
        public void DoDelegEventCommon(string[] p)
        {
            try
            {
                if (delegEventCommon != null)
                {
                    delegEventCommon(p);
                }
            }
            catch
            {
                throw;
            }
        }
        #region 多语言设置
        /// <summary>
        /// Filled by SetLanguage; each row is read by its ControlName and ControlText columns.
        /// </summary>
        public DataTable dtLang = new DataTable();
        private void AfterLoad(object sender, EventArgs e)
        {
            // Order matters: fonts first, then the saved size, then captions, so the restored size
            // is not overridden by font scaling.
            fromInitialize();
            SetFormSize();
            SetLanguage();
        }

        protected void SetLanguage()
        {
            try
            {
                UserAuthority.BLL.B_WordBank pubWord = new B_WordBank();
                // The table is fetched by form name, so each form gets only its own rows.
                dtLang = pubWord.GetMultiLanguageWords(this.Name);
                // With no rows, every caption keeps its designer text.
                if (dtLang != null && dtLang.Rows.Count > 0)
                {
                    ChgLang(this, dtLang);
                    ChgLangStrips(dtLang);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one thrown while walking strips, is shown to the user
                // rather than stopping the form from loading.
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
        /// <summary>
        /// Errors are swallowed, so a bad font setting leaves the form usable with its current
        /// fonts.
        /// </summary>
        public void fromInitialize()
        {
            try
            {

                FontSizeChange(this);

            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// 切换控件显示语言
        /// </summary>
        private void ChgLang(Control ctl, DataTable dt)
        {
            // The first call passes the form itself, so a row named after the form sets its title
            // bar text.
            string controlName = ctl.Name;

            // The first matching row wins when several share a name.
            DataRow[] ary = dt.Select("ControlName='" + controlName + "'");
            // Plain assignment: a literal backslash-r-backslash-n in the stored text stays as
            // those characters here.
            if (ary.Length > 0) ctl.Text = ary[0]["ControlText"].ToString();

            foreach (Control control in ctl.Controls)
            {
                // The recursive call comes first, so the converted text below is not overwritten
                // by its plain one.
                ChgLang(control, dt);
                // The type must match exactly, so subclasses of Label or Button are not translated
                // here. Their own Text is still set by the recursive call above.
                if (control.GetType() == typeof(Label))
                {
                    controlName = ((Label)control).Name;
                    ary = dt.Select("ControlName='" + controlName + "'");
                    if (ary.Length > 0)
                    {
                        StringBuilder sb = new StringBuilder(ary[0]["ControlText"].ToString());
                        // Turns the two-character escapes stored in the table into real line
                        // breaks, e.g. "Name\r\nAddress" becomes two lines on the label.
                        sb.Replace(@"\r\n", "\r\n");
                        ((Label)control).Text = sb.ToString();
                    }
                }
                else if (control.GetType() == typeof(Button))
                {
                    controlName = ((Button)control).Name;
                    ary = dt.Select("ControlName='" + controlName + "'");
                    if (ary.Length > 0)
                    {
                        StringBuilder sb = new StringBuilder(ary[0]["ControlText"].ToString());
                        sb.Replace(@"\r\n", "\r\n");
                        ((Button)control).Text = sb.ToString();
                    }
                }
                else if (control.GetType() == typeof(DataGridView))
                {
                    // Grid columns are matched by column Name, not by the grid's name, and only
                    // their header text changes.
                    foreach (DataGridViewColumn dataGridViewColumn in ((DataGridView)control).Columns)
                    {
                        controlName = dataGridViewColumn.Name;
                        ary = dt.Select("ControlName='" + controlName + "'");
                        if (ary.Length > 0)
                        {
                            StringBuilder sb = new StringBuilder(ary[0]["ControlText"].ToString());
                            sb.Replace(@"\r\n", "\r\n");
                            dataGridViewColumn.HeaderText = sb.ToString();
                        }
                    }
                }
            }
        }

        private void ChgLangStrips(DataTable dt)
        {
            // Only fields visible on the runtime type are found, which includes the designer's
            // private fields of the derived form itself.
            FieldInfo[] FieldInfos = this.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            for (int i = 0; i < FieldInfos.Length; i++)
            {
                // Matching is on the exact type name, so a field typed as a subclass of either
                // strip is passed over.
                switch (FieldInfos[i].FieldType.Name)
                {
                    case "ContextMenuStrip":
                        // A field that is still null makes the loop below throw, which ends
                        // translation of the remaining strips.
                        ContextMenuStrip contextMenuStrip = (ContextMenuStrip)FieldInfos[i].GetValue(this);
                        // Every top-level item is translated by its name, separators included.
                        // Drop-down sub-items are not translated.
                        foreach (ToolStripItem item in contextMenuStrip.Items)
                        {
                            DataRow[] ary2 = dt.Select("ControlName='" + item.Name + "'");
                            if (ary2.Length > 0)
                            {
                                StringBuilder sb = new StringBuilder(ary2[0]["ControlText"].ToString());
                                sb.Replace(@"\r\n", "\r\n");
                                item.Text = sb.ToString();
                            }
                        }
                        break;
                    case "StatusStrip":
                        StatusStrip statusStrip = (StatusStrip)FieldInfos[i].GetValue(this);
                        foreach (var item in statusStrip.Items)
                        {
                            // Only items of exactly ToolStripStatusLabel are translated, and their
                            // text gets no line-break conversion.
                            if (item.GetType() == typeof(ToolStripStatusLabel))
                            {
                                ToolStripStatusLabel s = (ToolStripStatusLabel)item;
                                DataRow[] ary2 = dt.Select("ControlName='" + s.Name + "'");
                                if (ary2.Length > 0) s.Text = ary2[0]["ControlText"].ToString();
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }


        private void toolStripAdd_Click(object sender, EventArgs e)
        {
            addAndDelChar(this.Controls, "add");
        }

        private void toolStripDel_Click(object sender, EventArgs e)
        {
            addAndDelChar(this.Controls, "del");
        }

        /// <summary>
        /// Any status other than "add" shrinks the font.
        /// </summary>
        private void addAndDelChar(Control.ControlCollection controls, string status)
        {
            try
            {

                // Missing keys come back unparseable and fall to the defaults below: 12 minimum,
                // 25 maximum, 12 current.
                string MinSize = INIHelper.Read("Form", "MinSize", path);
                string MaxSize = INIHelper.Read("Form", "MaxSize", path);
                string FontSizeStr = INIHelper.Read("Form", "FontSize", path);
                float FontSize;//当前字体大小
                float Minsz;//最小字体
                float Maxsz;//最大字体
                if (!float.TryParse(MinSize, out Minsz))
                {
                    Minsz = 12;
                }
                if (!float.TryParse(MaxSize, out Maxsz))
                {
                    Maxsz = 25;
                }
                if (!float.TryParse(FontSizeStr, out FontSize))
                {
                    FontSize = 12;
                }
                // Example: FontSize 24 with MaxSize 25 grows to 25; a second click leaves it at
                // 25.
                if (status == "add")
                {
                    // The size steps only while it is below the limit, so it stops at MaxSize, and
                    // likewise at MinSize when shrinking.
                    if (FontSize < Maxsz)
                    {
                        FontSize = FontSize + 1;
                    }
                }
                else
                {
                    if (FontSize > Minsz)
                    {
                        FontSize = FontSize - 1;
                    }
                }
                // The new size is saved first, because FontSizeChange reads it back from the file
                // rather than taking it as an argument.
                INIHelper.Write("Form", "FontSize", FontSize.ToString(), path);
                // Defaults are written only for blank keys; a key holding text that does not parse
                // is left as it is.
                if (string.IsNullOrWhiteSpace(MinSize))
                {
                    INIHelper.Write("Form", "MinSize", "12", path);
                }
                if (string.IsNullOrWhiteSpace(MaxSize))
                {
                    INIHelper.Write("Form", "MaxSize", "25", path);
                }
                FontSizeChange(this);
            }
            catch (Exception ex)
            {
            }
        }



        /// <summary>
        /// 字体大小转换方法
        /// </summary>
        protected void FontSizeChange(Control control)
        {
            try
            {
                // The size is read from the shared "Form" section, so every form built later uses
                // the same value.
                string FontSize = INIHelper.Read("Form", "FontSize", path);
                float sz;
                if (!float.TryParse(FontSize, out sz))
                {
                    // Falls back to the form's current font size, not the size of the control
                    // being walked.
                    sz = this.Font.Size;
                }

                #region 设置右键菜单和状态栏菜单的字体大小
                // Uses the type of the control being walked, so strips held as fields of the form
                // or of a user control are both found.
                FieldInfo[] FieldInfos = control.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                if (FieldInfos.Length > 0)
                {
                    for (int i = 0; i < FieldInfos.Length; i++)
                    {
                        switch (FieldInfos[i].FieldType.Name)
                        {
                            case "ContextMenuStrip":
                                ContextMenuStrip contextMenuStrip = (ContextMenuStrip)FieldInfos[i].GetValue(control);
                                // Strips take the owner's font name at the new size with default
                                // style.
                                contextMenuStrip.Font = new Font(control.Font.Name, sz);
                                break;
                            case "StatusStrip":
                                StatusStrip statusStrip = (StatusStrip)FieldInfos[i].GetValue(control);
                                statusStrip.Font = new Font(control.Font.Name, sz);
                                break;
                            default:
                                break;
                        }
                    }
                }
                #endregion
                // The control passed in is never resized itself; only its children are, so the
                // form's own Font stays as it was.
                if (control.Controls.Count > 0)
                {
                    foreach (Control item in control.Controls)
                    {
                        var ccc = item.Controls.Count;
                        FontSizeChange(item);
                        // The font name and style carry over with the new size. Children are
                        // resized first, and each nested call reads the file again.
                        item.Font = new Font(item.Font.Name, sz, item.Font.Style);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 设置窗体大小和状态
        /// </summary>
        protected void SetFormSize()
        {
            try
            {
                string FromName = this.Name;
                // Forms named "FrmTemp" neither restore nor, in WndProc, save their size.
                if (FromName != "FrmTemp")
                {
                    // The key is spelled "Heigth" both here and in WndProc, so the two must change
                    // together.
                    string H = INIHelper.Read(FromName, "Heigth", path);
                    string W = INIHelper.Read(FromName, "Width", path);
                    string windowState = INIHelper.Read(FromName, "WindowState", path);
                    int height;
                    int weight;
                    // Size is applied only when both values parse; a half-written section leaves
                    // the designer size.
                    if (int.TryParse(H, out height) && int.TryParse(W, out weight))
                    {
                        this.Size = new System.Drawing.Size(weight, height);
                    }
                    int state;
                    if (int.TryParse(windowState, out state))
                    {
                        // The stored integer is cast straight to FormWindowState, whose values are
                        // 0 for Normal, 1 for Minimized and 2 for Maximized.
                        this.WindowState = (FormWindowState)state;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// 记录窗体大小和状态的改变
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            try
            {
                // Messages 0x70 and 5 rewrite this form's section of the settings file each time
                // they arrive, and so does 0x47 (WM_WINDOWPOSCHANGED, which Mono sends instead of
                // WM_SIZE) once the form is created, so that the size it opens with before
                // SetFormSize is not stored. A failed write is swallowed, so base.WndProc below
                // still runs.
                if (m.Msg == 0x70 || m.Msg == 5 || (m.Msg == 0x47 && Created))
                {
                    string FromName = this.Name;
                    if (FromName != "FrmTemp")
                    {
                        // Values are taken at the moment of the message, so a maximized form saves
                        // its maximized bounds along with state 2.
                        var height = this.Size.Height;
                        var weight = this.Size.Width;


                        INIHelper.Write(FromName, "Heigth", height.ToString(), path);
                        INIHelper.Write(FromName, "Width", weight.ToString(), path);
                        INIHelper.Write(FromName, "WindowState", ((int)this.WindowState).ToString(), path);

                    }
                }
            }
            catch (Exception ex)
            {
            }
            // Always runs, so the form handles the message normally whether or not saving
            // succeeded.
            base.WndProc(ref m);
        }

        public void showStyle(Control.ControlCollection controls)
        {
            try
            {


            }
            catch (Exception)
            {
            }
        }
    }
}
