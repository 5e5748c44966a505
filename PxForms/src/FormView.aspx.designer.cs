namespace PxForms
{
    public partial class FormView
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.WebControls.DropDownList Locale;

        protected global::System.Web.UI.WebControls.Button SubmitButton;

        protected global::System.Web.UI.WebControls.HiddenField hiddenKey;

        protected global::System.Web.UI.WebControls.PlaceHolder c_placeholder;
    }
}
