namespace PxForms.Master
{
    public partial class FormView
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder FormHeader;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder FormArea;
    }
}
