// Stand-in for the bank's sign-in service, which is not rebuilt here: it signs in the user named by the
// appSettings UserName and UserID in web.config, without asking for anything.
using System.Configuration;

namespace Jalsano.Framework
{
    public class AuthenticatedUser
    {
        public string UserName { get; set; }
        public int UserID { get; set; }
    }

    public class AuthenticationService
    {
        public AuthenticationService()
        {
            AuthenticatedUser = new AuthenticatedUser();
            AuthenticatedUser.UserName = ConfigurationManager.AppSettings["UserName"];
            AuthenticatedUser.UserID = Common.ConvertToInt(ConfigurationManager.AppSettings["UserID"]);
        }

        public AuthenticatedUser AuthenticatedUser { get; private set; }
    }
}
