/*
 * Declares user-account operations over ASP.NET membership. These cover validating credentials;
 * creating, updating, deleting, unlocking, activating and deactivating users; changing e-mail or
 * password; and finding users as MembershipUser. Most operations return bool, and Error exposes a
 * message text.
 */
using System;
using System.Web;
using System.Web.Security;


namespace SELTARIX.Library
{
    public interface IMembershipService
    {
        int MinPasswordLength { get; }
        String Error { get; }
        bool ValidateUser(string userName, string password);
        bool CreateUser(string userName, string password, string email, string[] roles);
        bool DeleteUser(string username);
        bool ChangeEMail(string userName, string email);
        bool ChangePassword(string userName, string oldPassword, string newPassword);
        MembershipUser GetUser(String value);
        MembershipUser GetUserByEmail(string value);
        MembershipUser GetFirstUserByEmail(string value);
        bool UpdateUser(string username, string[] roles);
        bool UpdateUser(MembershipUser user, string[] roles);
        bool UnlockUser(string userName);



        bool ActivateUser(string userName);
        bool DeactivateUser(string userName);


        /// <summary>
        /// Each shop rule has a pair of checks, one positive and one negated.
        /// </summary>
        bool UserIsNotInFMClosedShopRule(string userName);
        bool UserIsInFMClosedShopRule(string userName);

        bool UserIsInFMOpenShopRule(string userName);
        bool UserIsNotInFMOpenShopRule(string userName);


 
    }
}
