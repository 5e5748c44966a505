namespace PxForms
{
    public partial class Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.WebControls.Button BtnViewForm;

        protected global::System.Web.UI.WebControls.PlaceHolder c_placeholder;
    }
}
