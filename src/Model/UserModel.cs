/*
 * Describes one account by number, login name, password, nickname, notes and card number, with an
 * integer validity flag.
 */
namespace UserAuthority.Model
{
    /// <summary>
    /// 用户
    /// </summary>
    public class UserModel
    {
        public string UserNo { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string UserNickName { get; set; }
        public string Notes { get; set; }
        public int IsValid { get; set; }
        public string CardNo { get; set; }
    }
}
