/*
 * Declares sign-in by user name, with an optional persistent cookie, and sign-out.
 */
using System.Web;


namespace SELTARIX.Library
{
    public interface IFormsAuthenticationService
    {
        void SignIn(string userName, bool createPersistentCookie);
        void SignOut();
    }
}
