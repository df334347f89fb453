/*
 * Returns the control texts for one form in the language Mtd.Language names, reading the mapping
 * and word bank files whose paths also come from Mtd.
 */
using System.Data;
using UserAuthority.Common;
using UserAuthority.DAL;

namespace UserAuthority.BLL
{
    public class B_WordBank
    {
        D_WordBank_XML dw = new D_WordBank_XML();

        /// <summary>
        /// 获取窗体在当前语言(Mtd.Language)下的控件文本(ControlName, ControlText)
        /// </summary>
        public DataTable GetMultiLanguageWords(string formName)
        {
            try
            {
                return dw.GetMultiLanguageWords(formName, Mtd.Language, Mtd.filePathMapping, Mtd.filePathWordBank);
            }
            catch
            {
                throw;
            }
        }
    }
}
