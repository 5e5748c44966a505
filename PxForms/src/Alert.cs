using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PxForms
{
    public static class Alert
    {
        /// <summary>
        /// Shows a client-side JavaScript alert in the browser.
        /// </summary>
        /// <param name="message">The message to appear in the alert.</param>
        public static void Show(string message)
        {
            // Encoding escapes quotes, backslashes and line breaks so the message cannot end the
            // JavaScript string literal early.
            string cleanMessage = HttpUtility.JavaScriptStringEncode(message);
            string script = "<script type=\"text/javascript\">alert('" + cleanMessage + "');</script>";

            Page p = HttpContext.Current.CurrentHandler as Page;
            // The fixed key "alert" lets only the first message per request be shown; later calls
            // in the same request are dropped.
            if (p != null && !p.ClientScript.IsClientScriptBlockRegistered("alert"))
            {
                p.ClientScript.RegisterClientScriptBlock(typeof(Alert), "alert", script);
            }
        }
    }
}
