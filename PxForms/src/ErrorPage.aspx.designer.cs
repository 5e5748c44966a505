namespace PxForms
{
    public partial class ErrorPage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label ErrorTypeName;

        protected global::System.Web.UI.WebControls.Label ErrorMessage;

        protected global::System.Web.UI.WebControls.Label ErrorStackTrace;

        protected global::System.Web.UI.WebControls.HyperLink MainPage;
    }
}
