using System.Configuration;
using System.Web;

namespace Jalsano.Framework
{
    /// <summary>
    /// The signed-in user's choices, kept in the ASP.NET session. The financial year and branch are
    /// taken from the appSettings FinYear and BranchID, which stand in for the choices made at sign-in.
    /// </summary>
    public class SessionHelper
    {
        public string FinYear { get; set; }
        public int SelectedBranchID { get; set; }
        public AuthenticationService AuthenticationService { get; set; }

        public static SessionHelper Current
        {
            get
            {
                SessionHelper session = HttpContext.Current.Session["SessionHelper"] as SessionHelper;
                if (session == null)
                {
                    session = new SessionHelper();
                    session.FinYear = ConfigurationManager.AppSettings["FinYear"];
                    session.SelectedBranchID = Common.ConvertToInt(ConfigurationManager.AppSettings["BranchID"]);
                    session.AuthenticationService = new AuthenticationService();
                    HttpContext.Current.Session["SessionHelper"] = session;
                }
                return session;
            }
        }
    }
}
