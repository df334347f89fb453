/*
 * Carries one menu entry, with every field as a string, SortNo included; FatherID names the parent
 * entry and TargetForm with its parameter says what the entry opens.
 */
namespace UserAuthority.Model
{
    /// <summary>
    /// 菜单
    /// </summary>
    public class MenuModel
    {
        public string MenuName { get; set; }
        public string FatherID { get; set; }
        public string MenuText { get; set; }
        public string MenuType { get; set; }
        public string TargetForm { get; set; }
        public string TargetFormParameter { get; set; }
        public string ClickEventParameter { get; set; }
        public string SortNo { get; set; }
    }
}
