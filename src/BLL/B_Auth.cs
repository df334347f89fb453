using UserAuthority.DAL;
using System.Data;
namespace UserAuthority.BLL
{
    /// <summary>
    /// Pass-through to D_Auth. The bare throw keeps the original stack trace. Unlike B_Api, errors
    /// reach the caller and are not logged here.
    /// </summary>
    public class B_Auth
    {
        D_Auth da = new D_Auth();

        /// <summary>
        /// Reset SA permissions
        /// </summary>
        /// <returns></returns>
        public bool ResetSaAuth()
        { 
            try
            {
               return da.ResetSaAuth();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reset Role Auth
        /// </summary>
        /// <returns></returns>
        public bool Reset()
        {
            try
            {
                return da.Reset();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Based on the authority group number to permit a menu permission
        /// </summary>
        /// <param name="RoleNo"></param>
        /// <returns></returns>
        public DataTable GetRoleAuthMenuByRole(string RoleNo)
        {
            try
            {
                return da.GetRoleAuthMenuByRole(RoleNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Based on the authority group number to determine information about permissions
        /// </summary>
        /// <param name="RoleNo"></param>
        /// <param name="MenuNo"></param>
        /// <returns></returns>
        public DataTable GetRoleAuthByRole(string RoleNo, string MenuNo)
        {
            try
            {
                return da.GetRoleAuthByRole(RoleNo, MenuNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        ///Access to current login user's permissions
        /// </summary>
        /// <param name="pMenuNo"></param>
        /// <returns></returns>
        public DataTable GetLoginRoleAuth(string pMenuNo = "M035")
        {
            try
            {
                return da.GetLoginRoleAuth(pMenuNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns whatever D_Auth reports. Exceptions propagate unchanged.
        /// </summary>
        public bool ResetAllRoleHaveMenuAuth()
        {
            try
            {
                return da.ResetAllRoleHaveMenuAuth();
            }
            catch
            {
                throw;
            }
        }


    }
}
