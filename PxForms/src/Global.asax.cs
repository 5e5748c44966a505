/*
 * Sends any unhandled application error to the error page, keeping the request's form and
 * query-string values for that page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;

namespace PxForms
{
    public partial class Global : System.Web.HttpApplication
    {
        protected void Application_Error(object sender, EventArgs e)
        {
            Server.Transfer("ErrorPage.aspx", true);
        }
    }
}
