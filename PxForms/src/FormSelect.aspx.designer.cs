namespace PxForms
{
    public partial class FormSelect
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
