/*
 * Holds one permission node: ParentNo links it upward and ListChildAuth holds its children, which
 * the tests expect to be null on a leaf.
 */
using System.Collections.Generic;

namespace UserAuthority.Model
{
    /// <summary>
    /// 权限节点，ListChildAuth为下级权限
    /// </summary>
    public class AuthModel
    {
        public string AuthNo { get; set; }
        public string ParentNo { get; set; }
        public List<AuthModel> ListChildAuth { get; set; }
    }
}
