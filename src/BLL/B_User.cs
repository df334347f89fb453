/*
 * Business layer for users, roles and fingerprints that forwards each call unchanged to one D_User
 * instance. Every method wraps the call in a try/catch that rethrows the same exception, so errors
 * reach the caller with their stack trace intact. Each bool result is true only when the data
 * layer reports at least one affected or counted row. AddUserFinger passes its id argument by
 * reference, so the caller receives the fingerprint id chosen below.
 */
using System.Data;
using UserAuthority.DAL;
using UserAuthority.Model;

namespace UserAuthority.BLL
{
    public class B_User
    {
        /// <summary>
        /// One data-access object per B_User, reused by every method of this instance.
        /// </summary>
        D_User du = new D_User();

        public DataTable GetUserNotSa()
        {
            try
            {
                return du.GetUserNotSa();
            }
            catch
            {
                // A bare throw rethrows the original exception with its stack unchanged, so this
                // catch adds no handling.
                throw;
            }
        }

        public bool CheckUserNameIfExists(string userName)
        {
            try
            {
                return du.CheckUserNameIfExists(userName);
            }
            catch
            {
                throw;
            }
        }

        public bool AddUser(UserModel um)
        {
            try
            {
                return du.AddUser(um);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// An empty or null Password on the model leaves the stored password as it is.
        /// </summary>
        public bool UpdateUser(UserModel um)
        {
            try
            {
                return du.UpdateUser(um);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when the user row itself was deleted; the role-mapping delete below
        /// does not count.
        /// </summary>
        public bool DeleteUser(string userName)
        {
            try
            {
                return du.DeleteUser(userName);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The value is written to the Password column as given, with no hashing at this layer.
        /// </summary>
        public bool ResetPassword(string userName, string passwordHash)
        {
            try
            {
                return du.ResetPassword(userName, passwordHash);
            }
            catch
            {
                throw;
            }
        }

        public bool CheckGroupNoIfExists(string groupNo)
        {
            try
            {
                return du.CheckGroupNoIfExists(groupNo);
            }
            catch
            {
                throw;
            }
        }

        public bool AddGroup(UserGroupModel ugm)
        {
            try
            {
                return du.AddGroup(ugm);
            }
            catch
            {
                throw;
            }
        }

        public bool UpdateGroup(UserGroupModel ugm)
        {
            try
            {
                return du.UpdateGroup(ugm);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetUserGroupNotSa()
        {
            try
            {
                return du.GetUserGroupNotSa();
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetUserFingers(string userNo)
        {
            try
            {
                return du.GetUserFingers(userNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// On return FingerFPID holds the id that was inserted, which is one more than the largest
        /// existing id, or 1 for an empty table.
        /// </summary>
        public bool AddUserFinger(UserFingerModel uf, ref int FingerFPID)
        {
            try
            {
                return du.AddUserFinger(uf, ref FingerFPID);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns an empty string when no fingerprint has this id.
        /// </summary>
        public string GetUserByFingerFPID(int fpid)
        {
            try
            {
                return du.GetUserByFingerFPID(fpid);
            }
            catch
            {
                throw;
            }
        }
    }
}
