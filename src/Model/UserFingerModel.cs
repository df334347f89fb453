/*
 * Pairs a user number with one fingerprint template string and a note.
 */
namespace UserAuthority.Model
{
    /// <summary>
    /// 用户指纹
    /// </summary>
    public class UserFingerModel
    {
        public string UserNo { get; set; }
        public string FingerTemplate { get; set; }
        public string Notes { get; set; }
    }
}
