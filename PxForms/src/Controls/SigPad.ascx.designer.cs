namespace PxForms.Controls
{
    public partial class SigPad
    {
        protected global::System.Web.UI.WebControls.Panel Panel1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl canvas;

        protected global::System.Web.UI.WebControls.HiddenField input;

        protected global::System.Web.UI.WebControls.HiddenField hasSignature;

        protected global::System.Web.UI.WebControls.Label customMessageText;

        protected global::System.Web.UI.WebControls.Button clearButton;
    }
}
