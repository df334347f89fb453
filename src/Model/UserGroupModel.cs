/*
 * Describes one role by number, name, display text and notes, with an integer validity flag.
 */
namespace UserAuthority.Model
{
    /// <summary>
    /// 角色（用户组）
    /// </summary>
    public class UserGroupModel
    {
        public string GroupNo { get; set; }
        public string GroupName { get; set; }
        public string GroupNameText { get; set; }
        public string Notes { get; set; }
        public int IsValid { get; set; }
    }
}
